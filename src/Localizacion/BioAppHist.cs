/*
 * One session history row. Fecha and Hora fall back to DateTime.MinValue and TimeSpan.Zero when
 * they cannot be read, and the coordinates and session type may be null.
 */
namespace Localizacion
{
    using System;

    public class BioAppHist
    {
        public int      PersId     { get; set; }
        public string   PersEmp    { get; set; } = string.Empty;
        public string   PersNom    { get; set; } = string.Empty;
        public DateTime Fecha      { get; set; }
        public TimeSpan Hora       { get; set; }
        public string   Latitud    { get; set; }
        public string   Longitud   { get; set; }
        public string   TipoSesion { get; set; }
    }
}
