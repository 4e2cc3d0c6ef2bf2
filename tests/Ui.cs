using System.Configuration;
using System.Data.Odbc;
using System.Reflection;
using Localizacion;
using Localizzacion;
using Microsoft.Web.WebView2.WinForms;

namespace Localizacion.Tests
{
    /// <summary>What Form1 told the user, instead of message boxes.</summary>
    public class RecordedMessages : List<string>, IMessageService
    {
        public void ShowInfo(string message, string caption) => Add("info: " + message);
        public void ShowWarning(string message, string caption) => Add("warning: " + message);
        public void ShowError(string message, string caption) => Add("error: " + message);
    }

    /// <summary>Runs a test's forms on an STA thread, pumping their messages while it waits.</summary>
    public static class Ui
    {
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work = new();

        /// <summary>Mono's Windows Forms keeps to the thread that first used it: every test runs on it.</summary>
        static Ui()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (var work in Work.GetConsumingEnumerable()) work();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action body)
        {
            Exception failure = null;
            using var done = new ManualResetEventSlim();
            Work.Add(() =>
            {
                try { body(); }
                catch (Exception ex) { failure = ex; }
                finally
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList()) form.Dispose();
                    done.Set();
                }
            });
            done.Wait();
            if (failure != null) throw new Exception(failure.Message, failure);
        }

        public static void Pump(Func<bool> until, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!until())
            {
                if (DateTime.Now > end) throw new TimeoutException("The form did not get there in time. " + string.Join(" / ", Application.OpenForms.Cast<Form>().Select(f => f.Text)));
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Starts Form1 as Program.Main does, and waits for its first page or message.</summary>
        public static Form1 Open(string empresa, int origen, RecordedMessages msgs)
        {
            var form = new Form1(new Configuracion(new[] { empresa, origen.ToString() }), msgs);
            form.Show();
            Pump(() => Page(form).Length > 0 || msgs.Count > 0);
            return form;
        }

        public static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>The WebView2 stand-in, or null until Form1 has made it.</summary>
        public static WebView2 WebView(Form form) => Find<Panel>(form, "panelMap").Controls.OfType<WebView2>().SingleOrDefault();

        /// <summary>The HTML the WebView2 stand-in shows.</summary>
        public static string Page(Form form) => WebView(form)?.Controls[0].Text.Replace("\r\n", "\n") ?? "";

        public static string WaitPage(Form form, Func<string, bool> until)
        {
            Pump(() => until(Page(form)));
            return Page(form);
        }

        /// <summary>
        /// Hands each dialog that opens over owner to handle (a message box's text for a message
        /// box), then closes it. Returns the dialogs seen.
        /// </summary>
        public static List<string> OnDialogs(Form owner, Action<Form> handle = null)
        {
            var seen = new List<string>();
            var handled = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f != owner && f.Visible && handled.Add(f)).ToList())
                {
                    var text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog);
                    seen.Add((string)text ?? dialog.Text);
                    handle?.Invoke(dialog);
                    dialog.Close();
                }
            };
            timer.Start();
            owner.Disposed += (s, e) => timer.Dispose();
            return seen;
        }

        /// <summary>Edits a setting in this run's App.config, as a user edits the file, and has it read again.</summary>
        public static void SetSetting(string key, string value)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var file = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            file.AppSettings.Settings[key].Value = value;
            file.Save();
            // Mono keeps the file it read first, whatever RefreshSection says: drop it.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(system, null);
        }
    }

    /// <summary>The PostgreSQL stand-in, reached through the same DSN file as the program.</summary>
    public static class Db
    {
        public static readonly DateTime Today = DateTime.Today;

        public static void Reset() =>
            Exec("TRUNCATE dbo.USUARIO, PERSONAL, UBICACION, HORABIO, BIOAPPHIST, APP_CONFIG RESTART IDENTITY");

        public static void Exec(string sql, params object[] values)
        {
            using var conn = Connect();
            using var cmd = new OdbcCommand(sql, conn);
            foreach (var value in values) cmd.Parameters.AddWithValue("p", value ?? DBNull.Value);
            cmd.ExecuteNonQuery();
        }

        public static object Scalar(string sql)
        {
            using var conn = Connect();
            using var cmd = new OdbcCommand(sql, conn);
            return cmd.ExecuteScalar();
        }

        private static OdbcConnection Connect()
        {
            var conn = new OdbcConnection("FileDSN=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localizacion.dsn"));
            conn.Open();
            return conn;
        }

        public static void Point(int user, string emp, DateTime day, string hora, string lat, string lon, int? origen) =>
            Exec("INSERT INTO UBICACION (UbiUsr, UbiEmp, UbiFec, UbiHora, UbiLat, UbiLon, bateria, UbiOriApp) VALUES (?, ?, ?, ?, ?, ?, 50, ?)",
                 user, emp, day, hora, lat, lon, origen);
    }
}
