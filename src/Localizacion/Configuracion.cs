namespace Localizacion
{
    using System;

    /// <summary>
    /// Built from the command line: &lt;empresa&gt; &lt;origen&gt;. EmpId is the company code and
    /// OrigenApp the origin of the data (1 or 2).
    /// </summary>
    public class Configuracion
    {
        public string EmpId { get; }

        public int OrigenApp { get; }

        public Configuracion(string[] args)
        {
            if (args == null || args.Length < 2 || string.IsNullOrWhiteSpace(args[0]) || string.IsNullOrWhiteSpace(args[1]))
                throw new ArgumentException("Uso: Localizacion.exe <empresa> <origen>. Faltan parámetros.");

            if (!int.TryParse(args[1], out var origen))
                throw new ArgumentException($"El origen debe ser numérico: '{args[1]}'.");

            EmpId = args[0].Trim();
            OrigenApp = origen;
        }
    }
}
