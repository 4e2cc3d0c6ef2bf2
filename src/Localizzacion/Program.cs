/*
 * Starts the Windows Forms app. It builds the configuration from the command-line arguments, shows
 * a warning and exits if that throws ArgumentException, and otherwise runs the main form with the
 * configuration and a message-box service.
 */
namespace Localizzacion
{
    using System;
    using System.Windows.Forms;
    using Localizacion;

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Configuracion config;
            try
            {
                config = new Configuracion(args);
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Parámetros inválidos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return; // Termina la app si falta algún parámetro
            }

            var messageService = new WinFormsMessageService();

            Application.Run(new Form1(config, messageService));
        }
    }
}
