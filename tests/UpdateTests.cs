/*
 * Tests the update button against a local HttpListener that serves a zip of the running
 * executable, with the UpdateZipUrl setting pointed at it. With the same build on the server, the
 * first click is expected to show the up-to-date message box. Once _zip is cleared, the server
 * answers 404 and the next click should report that no update was found. The setting is emptied in
 * a finally block.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;

namespace Localizacion.Tests
{
    public class UpdateTests
    {
        /// <summary>The update server: serves zip at /Localizacion.zip while it is not null.</summary>
        private byte[] _zip;

        private void Serve(HttpListener listener)
        {
            // Stopping the listener makes GetContext throw, which ends this loop without failing
            // the task.
            try
            {
                while (true)
                {
                    var context = listener.GetContext();
                    // The field is read once, so the null check and the write use the same array
                    // even if the test clears _zip in between.
                    var zip = _zip;
                    if (zip != null && context.Request.Url.AbsolutePath == "/Localizacion.zip")
                        context.Response.OutputStream.Write(zip, 0, zip.Length);
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        }

        [Fact]
        public void Update_button_says_up_to_date_for_the_same_build_and_tells_when_the_server_has_none()
        {
            // Port 0 has the OS pick a free port; it is released here and reused for the
            // HttpListener.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() => Serve(listener));

            // The running exe, as the updater compares it.
            var exe = Application.ExecutablePath;
            using (var ms = new MemoryStream())
            {
                using (var archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    archive.CreateEntryFromFile(exe, Path.GetFileName(exe));
                _zip = ms.ToArray();
            }

            Ui.SetSetting("UpdateZipUrl", $"http://127.0.0.1:{port}/Localizacion.zip");
            try
            {
                Ui.Run(() =>
                {
                    var form = Ui.Open("T1", 2, new RecordedMessages());
                    var boxes = Ui.OnDialogs(form);
                    var button = Ui.Find<Button>(form, "btnActualizar");

                    button.PerformClick();
                    // The first check can take longer, so it is given up to 120 seconds.
                    Ui.Pump(() => boxes.Count == 1, 120);
                    Assert.Equal("Ya tenés la última versión instalada.", boxes[0]);

                    // From here the server answers 404 for every request.
                    _zip = null;
                    button.PerformClick();
                    Ui.Pump(() => boxes.Count == 2);
                    Assert.Equal("No se encontró actualización en el servidor.", boxes[1]);
                });
            }
            finally
            {
                listener.Stop();
                // Runs in finally so the URL is cleared even when an assertion fails.
                Ui.SetSetting("UpdateZipUrl", "");
            }
        }
    }
}
