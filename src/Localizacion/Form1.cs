/*
 * Shows where users have been on a Google map hosted in a WebView2 panel. A user list loaded from
 * PersonRepository drives one of four map views, each built as HTML by IMapService and loaded
 * through NavigateHtml: a user's last position, a time-bounded route, a day's biomarker marks, or
 * every user's last location. Repository calls run on Task.Run with the shared _cts token, and the
 * awaits return to the UI thread before the map changes. The route, marks and see-all checkboxes
 * switch each other off, and UpdateRutaControls keeps the date and time pickers in step with them.
 * A separate button downloads an update archive and hands it to a PowerShell script.
 */
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.Net.Http;
using System.IO;
using System.Text;
using Localizzacion;

namespace Localizacion
{
    public class Form1 : Form
    {
        private readonly Configuracion _config;
        private readonly PersonRepository _repo;
        private readonly IMapService _mapService;
        private readonly IMessageService _msg;
        /// <summary>
        /// Holds the full list loaded from the repository. ApplyFilter binds the ListBox to
        /// filtered copies and leaves this list intact, so clearing the search restores every user.
        /// </summary>
        private readonly BindingList<User> _allUsers = new();
        /// <summary>
        /// Every repository call shares this token. It is cancelled and disposed in OnFormClosing,
        /// and LoadUsersAsync checks it before touching the list.
        /// </summary>
        private readonly CancellationTokenSource _cts = new();
        /// <summary>
        /// Debounces typing in UserSearch. Each TextChanged restarts the 300 ms countdown, so the
        /// filter runs once after typing pauses.
        /// </summary>
        private readonly System.Windows.Forms.Timer _searchTimer;
        /// <summary>
        /// Holds the biomarker points from the last marks search. ShowBioPhoto looks up indexes
        /// that the map page posts back in this list.
        /// </summary>
        private List<HoraBio> _lastHoraBioPoints = new();

        private IContainer components;
        private Panel panelMap;
        private TextBox UserSearch;
        private ListBox ListUsers;
        private DateTimePicker fechaSearch;
        private Label Desde;
        private CheckBox checkRuta;
        private WebView2 _webview;
        private Label Hasta;
        private DateTimePicker horaHasta;
        private Button btnSearch;
        private DateTimePicker horaDesde;
        private CheckBox checkVerTodo;
        private CheckBox checkbio;
        private Button btnActualizar;
        private Button btnConfig;
        private Button btnHistorial;

        /// <summary>
        /// Throws at once when the config, the message service or the DsnFileName setting is
        /// missing, because the repository is built from them.
        /// </summary>
        public Form1(Configuracion config, IMessageService msg)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _msg = msg ?? throw new ArgumentNullException(nameof(msg));

            string dsn = System.Configuration.ConfigurationManager.AppSettings["DsnFileName"]
                         ?? throw new InvalidOperationException("Falta DsnFileName en App.config");

            _repo = new PersonRepository(dsn, _config);
            _mapService = new GoogleMapService();

            // Must run before the lines below, which set visibility and attach events on the
            // controls it creates.
            InitializeComponent();

            checkbio.Visible = _config.OrigenApp == 2;
            btnConfig.Visible = _config.OrigenApp == 2;

            // Stays hidden until InitializeRuntimeAsync reads the remote setting, or until the
            // settings dialog returns its flag.
            btnHistorial.Visible = false;
            btnConfig.Click += (s, e) => AbrirConfiguraciones();
            btnHistorial.Click += (s, e) => AbrirHistorial();

            // With OrigenApp 2 the see-all view starts unchecked and locked.
            // checkbio_CheckedChanged re-enables it when the marks box is cleared.
            if (_config.OrigenApp == 2)
            {
                checkVerTodo.Checked = false;
                checkVerTodo.Enabled = false;
            }

            fechaSearch.Enabled = false;
            horaDesde.Enabled = false;
            horaHasta.Enabled = false;

            checkRuta.CheckedChanged += CheckRuta_CheckedChanged;
            checkbio.CheckedChanged += checkbio_CheckedChanged;
            btnSearch.Click += async (s, e) => await BtnSearch_ClickAsync();
            checkVerTodo.CheckedChanged += async (s, e) => await OnCheckVerTodoChanged(s, e);

            _searchTimer = new System.Windows.Forms.Timer { Interval = 300 };
            _searchTimer.Tick += (s, e) =>
            {
                // Stopping first makes each countdown fire only once.
                _searchTimer.Stop();
                ApplyFilter(UserSearch.Text);
            };
        }

        /// <summary>
        /// Route mode and marks mode exclude each other. Turning route mode off redraws the
        /// selected user's last position in place of the route.
        /// </summary>
        private void CheckRuta_CheckedChanged(object sender, EventArgs e)
        {
            if (checkRuta.Checked)
            {
                checkbio.Checked = false;
            }
            else
            {
                OnUserSelected(this, EventArgs.Empty);
            }
            UpdateRutaControls();

        }

        /// <summary>
        /// Turning marks on clears route and see-all, locks see-all and relabels the search button.
        /// Turning it off undoes that and redraws the last position. Setting checkRuta.Checked here
        /// can raise CheckRuta_CheckedChanged in turn.
        /// </summary>
        private void checkbio_CheckedChanged(object sender, EventArgs e)
        {
            if (checkbio.Checked)
            {
                checkRuta.Checked = false;
                checkVerTodo.Checked = false;
                checkVerTodo.Enabled = false;
                btnSearch.Text = "Ver marcas";
            }
            else
            {
                btnSearch.Text = "Ver ruta";
                checkVerTodo.Enabled = true;
                OnUserSelected(this, EventArgs.Empty);
            }
            UpdateRutaControls();

        }

        /// <summary>
        /// Skips runtime setup when the form is opened in the designer. The task is not awaited, so
        /// OnShown returns while users and the map load.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;
            InitializeRuntimeAsync();
        }

        /// <summary>
        /// Attaches list and search events before loading users and creates the WebView2 only
        /// afterwards. Selections made while users load therefore return early in OnUserSelected,
        /// because _webview is still null. The message handler is attached after
        /// EnsureCoreWebView2Async, since CoreWebView2 is null until then.
        /// </summary>
        private async Task InitializeRuntimeAsync()
        {
            ConfigureDataBindings();
            UserSearch.TextChanged += (s, a) =>
            {
                _searchTimer.Stop();
                _searchTimer.Start();
            };
            ListUsers.SelectedIndexChanged += OnUserSelected;

            await LoadUsersAsync();

            if (_config.OrigenApp == 2)
            {
                var appConfig = await Task.Run(() => _repo.FetchAppConfig());
                // A null config result counts as false, which keeps the history button hidden.
                btnHistorial.Visible = appConfig?.CierreSesion ?? false;
            }

            _webview = new WebView2 { Dock = DockStyle.Fill };
            panelMap.Controls.Add(_webview);
            _webview.CoreWebView2InitializationCompleted += (_, evt) =>
            {
                // On failure, or when the API key is blank, the panel stays without a page. The
                // checks that test CoreWebView2 then return early.
                if (!evt.IsSuccess)
                {
                    _msg.ShowError("WebView2 init failed:\n" + evt.InitializationException.Message, "Error de WebView2");
                    return;
                }
                var apiKey = System.Configuration.ConfigurationManager.AppSettings["GoogleMapsApiKey"];
                if (string.IsNullOrWhiteSpace(apiKey))
                {
                    _msg.ShowWarning("La clave GoogleMapsApiKey no está configurada.", "Configuración");
                    return;
                }
                NavigateHtml(_mapService.GetEmptyMap(apiKey));
            };
            await _webview.EnsureCoreWebView2Async();
            _webview.CoreWebView2.WebMessageReceived += WebView_WebMessageReceived;
        }

        private void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // The page posts an index, possibly as a JSON string, so surrounding quotes are
            // trimmed first. Any message that is not an integer is ignored. BeginInvoke lets this
            // handler return before the modal photo dialog opens.
            if (!int.TryParse(e.WebMessageAsJson.Trim('"'), out int idx)) return;
            BeginInvoke(new Action(() => ShowBioPhoto(idx)));
        }

        private void ShowBioPhoto(int i)
        {
            // Indexes outside the current point list are ignored without a message.
            if (i < 0 || i >= _lastHoraBioPoints.Count) return;
            var blob = _lastHoraBioPoints[i].Foto;
            if (blob == null || blob.Length == 0)
            {
                _msg.ShowInfo("No hay foto disponible.", "Foto");
                return;
            }

            // The blob is first tried as raw image bytes. If GDI+ cannot read it, it is treated as
            // UTF-16 text that contains Base64 after some prefix.
            byte[] data;
            try
            {
                using var ms = new MemoryStream(blob);
                using var _ = Image.FromStream(ms);
                data = blob;
            }
            catch
            {
                // Trailing NUL characters are dropped. The second marker is searched only when the
                // first is absent, and everything from the found marker to the end is
                // Base64-decoded.
                var text = Encoding.Unicode.GetString(blob).TrimEnd('\0');
                int pos = text.IndexOf("/9j/", StringComparison.Ordinal);
                if (pos < 0) pos = text.IndexOf("iVBORw0KGgo", StringComparison.Ordinal);
                if (pos < 0)
                {
                    _msg.ShowError("No se encontró cadena Base64 en el blob.", "Foto");
                    return;
                }
                try { data = Convert.FromBase64String(text[pos..]); }
                catch
                {
                    _msg.ShowError("Cadena Base64 inválida.", "Foto");
                    return;
                }
            }

            Image img;
            try
            {
                // The stream is not disposed because an Image created by FromStream keeps reading
                // from it. The image itself is disposed after the dialog closes.
                var ms = new MemoryStream(data);
                img = Image.FromStream(ms);
            }
            catch
            {
                _msg.ShowError("No se pudo decodificar la imagen.", "Foto");
                return;
            }

            // The using statement disposes the viewer, and the PictureBox is disposed with it as a
            // child control.
            using var viewer = new Form
            {
                Text = "Foto Biomarker",
                ClientSize = new Size(800, 600),
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false
            };
            var pic = new PictureBox
            {
                Image = img,
                SizeMode = PictureBoxSizeMode.Zoom,
                Dock = DockStyle.Fill
            };
            viewer.Controls.Add(pic);
            viewer.ShowDialog(this);
            img.Dispose();
        }

        private void ConfigureDataBindings()
        {
            // The list shows User.Name and uses User.Id as its value.
            ListUsers.DataSource = _allUsers;
            ListUsers.DisplayMember = nameof(User.Name);
            ListUsers.ValueMember = nameof(User.Id);
        }

        /// <summary>
        /// In marks mode (OrigenApp 2) only the date is needed, so both time pickers stay off.
        /// Otherwise the date, both times and the search button all follow checkRuta, which leaves
        /// search disabled while neither mode is on.
        /// </summary>
        private void UpdateRutaControls()
        {
            if (_config.OrigenApp == 2 && checkbio.Checked)
            {
                fechaSearch.Enabled = true;
                horaDesde.Enabled = false;
                horaHasta.Enabled = false;
                btnSearch.Enabled = true;
                return;
            }
            bool enabled = checkRuta.Checked;
            fechaSearch.Enabled = enabled;
            horaDesde.Enabled = enabled;
            horaHasta.Enabled = enabled;
            btnSearch.Enabled = enabled;
        }

        private async Task LoadUsersAsync()
        {
            // If the form closes during the fetch, the token check below returns without touching
            // the bound list.
            var users = await Task.Run(() => _repo.FetchUsers(_cts.Token), _cts.Token);
            if (_cts.Token.IsCancellationRequested) return;

            // Notifications are off while the list refills, and one ResetBindings then redraws the
            // ListBox once rather than once per user.
            _allUsers.RaiseListChangedEvents = false;
            _allUsers.Clear();
            foreach (var u in users) _allUsers.Add(u);
            _allUsers.RaiseListChangedEvents = true;
            _allUsers.ResetBindings();
        }

        private void ApplyFilter(string txt)
        {
            // Matches Name as a case-insensitive substring. A blank filter rebinds the full list;
            // any other text binds a new BindingList copy with the matches.
            ListUsers.DataSource = string.IsNullOrWhiteSpace(txt)
                ? _allUsers
                : new BindingList<User>(
                    _allUsers
                      .Where(u => u.Name.Contains(txt, StringComparison.OrdinalIgnoreCase))
                      .ToList());
        }

        /// <summary>
        /// Needs a selected user and a configured API key. In marks mode it fetches the chosen
        /// day's biomarker points. Otherwise it fetches the route between the two picker times. An
        /// empty result shows a notice and an empty map.
        /// </summary>
        private async Task BtnSearch_ClickAsync()
        {
            if (ListUsers.SelectedItem is not User user)
            {
                _msg.ShowWarning("Seleccione un usuario primero.", "Atención");
                return;
            }
            // Only the date part is used. The time bounds come from the pickers' TimeOfDay.
            var fecha = fechaSearch.Value.Date;
            var apiKey = System.Configuration.ConfigurationManager.AppSettings["GoogleMapsApiKey"];
            if (string.IsNullOrWhiteSpace(apiKey))
            {
                _msg.ShowWarning("La clave GoogleMapsApiKey no está configurada.", "Configuración");
                return;
            }

            if (_config.OrigenApp == 2 && checkbio.Checked)
            {
                var pts = await Task.Run(() => _repo.FetchHoraBio(user.Id, fecha, _cts.Token), _cts.Token);
                // Replaced on every marks search, including empty results, so photo lookups use
                // the latest points.
                _lastHoraBioPoints = pts;
                if (pts == null || !pts.Any())
                {
                    _msg.ShowInfo("No hay puntos Biomarker para esa fecha.", "Resultado");
                    NavigateHtml(_mapService.GetEmptyMap(apiKey));
                }
                else
                {
                    NavigateHtml(_mapService.BuildHoraBioMap(pts, apiKey));
                }
                return;
            }

            var desde = horaDesde.Value.TimeOfDay;
            var hasta = horaHasta.Value.TimeOfDay;

            // Equal times pass. For example, 08:00 to 18:00 is accepted and 18:00 to 08:00 is
            // rejected. The check applies only in route mode.
            if (checkRuta.Checked && hasta < desde)
            {
                _msg.ShowWarning("La hora final no puede ser menor al inicial", "Rango inválido");
                return;
            }

            // With route mode off the bounds become 00:00 and 24:00, which covers the whole date.
            var routePoints = await Task.Run(() =>
                _repo.FetchRoute(
                    user.Id,
                    fecha,
                    checkRuta.Checked ? desde : TimeSpan.Zero,
                    checkRuta.Checked ? hasta : TimeSpan.FromHours(24),
                    _cts.Token),
                _cts.Token);

            if (routePoints == null || !routePoints.Any())
            {
                _msg.ShowInfo("No hay registros de recorrido en ese rango.", "Resultado");
                NavigateHtml(_mapService.GetEmptyMap(apiKey));
            }
            else
            {
                NavigateHtml(_mapService.BuildRouteMap(routePoints, apiKey));
            }
        }

        private async Task OnCheckVerTodoChanged(object sender, EventArgs e)
        {
            // Does nothing until the WebView2 core exists, so early toggles before the map loads
            // have no effect.
            if (_webview?.CoreWebView2 == null) return;
            var apiKey = System.Configuration.ConfigurationManager.AppSettings["GoogleMapsApiKey"];
            if (string.IsNullOrWhiteSpace(apiKey))
            {
                _msg.ShowWarning("La clave GoogleMapsApiKey no está configurada.", "Configuración");
                return;
            }

            // Checking locks route mode and disables the pickers and search. It then fetches last
            // locations one user at a time in the background, covering all loaded users rather
            // than only filtered ones. Users with no location get no marker.
            if (checkVerTodo.Checked)
            {
                checkRuta.Checked = false;
                checkRuta.Enabled = false;
                fechaSearch.Enabled = horaDesde.Enabled = horaHasta.Enabled = btnSearch.Enabled = false;

                var list = await Task.Run(() =>
                {
                    var markers = new List<(double lat, double lng, string info)>();
                    foreach (var u in _allUsers)
                    {
                        var g = _repo.FetchLastLocation(u.Id, _cts.Token);
                        if (g != null)
                        {
                            // The popup shows the name, the date as yyyy-MM-dd and the Hora value.
                            var info = $"<strong>{u.Name}</strong><br/>{g.Timestamp:yyyy-MM-dd}<br/>{g.Hora}";
                            markers.Add((g.Latitude, g.Longitude, info));
                        }
                    }
                    return markers;
                });

                NavigateHtml(_mapService.BuildMarkersMap(list, apiKey));
            }
            else
            {
                // Unchecking restores route mode, resyncs the pickers and redraws the selected
                // user's last position.
                checkRuta.Enabled = true;
                UpdateRutaControls();
                OnUserSelected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Draws one marker at the selected user's last known location, or an empty map when none
        /// is returned. The checkbox handlers also call it directly to redraw after leaving route,
        /// marks or see-all mode. It returns early before the WebView2 exists or when nothing is
        /// selected.
        /// </summary>
        private async void OnUserSelected(object sender, EventArgs e)
        {
            if (_webview == null || ListUsers.SelectedItem is not User u) return;

            var g = await Task.Run(() => _repo.FetchLastLocation(u.Id, _cts.Token), _cts.Token);
            var apiKey = System.Configuration.ConfigurationManager.AppSettings["GoogleMapsApiKey"];
            if (g == null)
            {
                NavigateHtml(_mapService.GetEmptyMap(apiKey));
                return;
            }

            string title = "Última posición de " + u.Name;
            string info = $@"<div style='font-family:sans-serif;max-width:200px;'>
  <h3 style='margin:0'>{u.Name}</h3>
  <p style='margin:4px 0'><strong>Fecha:</strong> {g.Timestamp:yyyy-MM-dd}</p>
  <p style='margin:4px 0'><strong>Hora GPS:</strong> {g.Hora}</p>
</div>";

            NavigateHtml(_mapService.BuildMarkerMap(g.Latitude, g.Longitude, title, info, apiKey));
        }

        private void NavigateHtml(string html)
        {
            // Blank HTML is reported rather than loaded. Before CoreWebView2 exists, the
            // null-conditional call skips navigation silently.
            if (string.IsNullOrWhiteSpace(html))
            {
                _msg.ShowWarning("El contenido del mapa está vacío.", "Advertencia");
                return;
            }
            try
            {
                _webview?.CoreWebView2?.NavigateToString(html);
            }
            catch (ArgumentException ex)
            {
                _msg.ShowError("No se pudo mostrar el mapa:\n" + ex.Message, "Error de mapa");
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancels outstanding repository work before the form closes, so pending fetches and
            // LoadUsersAsync observe the token.
            _cts.Cancel();
            _cts.Dispose();
            base.OnFormClosing(e);
        }

        private void AbrirConfiguraciones()
        {
            using var frm = new AppConfigForm(_repo);
            frm.ShowDialog(this);
            // After the modal settings dialog closes, the history button follows the dialog's
            // flag, still only for OrigenApp 2.
            btnHistorial.Visible = _config.OrigenApp == 2 && frm.CierreSesionHabilitado;
        }

        private void AbrirHistorial()
        {
            using var frm = new HistorialSesionesForm(_repo);
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Downloads the update archive to a fixed temp folder and writes the current command-line
        /// arguments beside it. It then runs Updater/updater.ps1 with the archive, the install
        /// folder and the exe path. If the script reports the up-to-date message on stdout, that
        /// takes precedence; otherwise exit code 0 closes the app and any other code shows stderr.
        /// </summary>
        private async void btnActualizar_Click(object sender, EventArgs e)
        {
            string zipUrl = System.Configuration.ConfigurationManager.AppSettings["UpdateZipUrl"];
            string tempDir = Path.Combine(Path.GetTempPath(), "Localizacion_update");
            string zipPath = Path.Combine(tempDir, "Localizacion.zip");
            try
            {
                using var client = new HttpClient();
                // ResponseHeadersRead lets the body stream straight to the file rather than being
                // buffered first.
                using var resp = await client.GetAsync(zipUrl, HttpCompletionOption.ResponseHeadersRead);
                if (!resp.IsSuccessStatusCode)
                {
                    MessageBox.Show("No se encontró actualización en el servidor.", "Actualizar", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                Directory.CreateDirectory(tempDir);
                using (var fs = new FileStream(zipPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    await resp.Content.CopyToAsync(fs);

                // Skip(1) drops the executable path that GetCommandLineArgs returns first.
                string args = string.Join(" ", Environment.GetCommandLineArgs().Skip(1));
                File.WriteAllText(Path.Combine(tempDir, "params.txt"), args);

                var updaterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater", "updater.ps1");
                if (!File.Exists(updaterPath))
                {
                    MessageBox.Show("No se encontró updater.ps1 en la carpeta 'Updater'.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var psi = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                // ArgumentList passes each item as its own argument, so paths containing spaces
                // need no manual quoting.
                psi.ArgumentList.Add("-NoProfile");
                psi.ArgumentList.Add("-ExecutionPolicy");
                psi.ArgumentList.Add("Bypass");
                psi.ArgumentList.Add("-File");
                psi.ArgumentList.Add(updaterPath);
                psi.ArgumentList.Add("-ZipFile"); psi.ArgumentList.Add(zipPath);
                psi.ArgumentList.Add("-TargetDir"); psi.ArgumentList.Add(AppDomain.CurrentDomain.BaseDirectory);
                psi.ArgumentList.Add("-ExeFile"); psi.ArgumentList.Add(Application.ExecutablePath);

                using var proc = Process.Start(psi);
                // Stderr is read at the same time as stdout, so neither redirected pipe fills up
                // and stalls the script.
                var errorRead = proc.StandardError.ReadToEndAsync();
                string output = await proc.StandardOutput.ReadToEndAsync();
                string error = await errorRead;
                proc.WaitForExit();

                if (!string.IsNullOrWhiteSpace(output) && output.Contains("Ya tenés la última versión"))
                {
                    MessageBox.Show("Ya tenés la última versión instalada.", "Actualizar", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (proc.ExitCode == 0)
                {
                    Application.Exit();
                    return;
                }
                else
                {
                    MessageBox.Show("Error durante la actualización:\n" + error, "Actualizar", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error en actualización: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Only the designer container is disposed here. _cts is disposed in OnFormClosing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();
            base.Dispose(disposing);
        }


        /// <summary>
        /// Lays out the map panel to the right of the user list, the search and mode controls along
        /// the top and the see-all checkbox at the bottom left. Only btnActualizar has its click
        /// handler wired here; the constructor wires the rest.
        /// </summary>
        private void InitializeComponent()
        {
            panelMap = new Panel();
            UserSearch = new TextBox();
            ListUsers = new ListBox();
            fechaSearch = new DateTimePicker();
            Desde = new Label();
            checkRuta = new CheckBox();
            Hasta = new Label();
            horaHasta = new DateTimePicker();
            btnSearch = new Button();
            horaDesde = new DateTimePicker();
            checkVerTodo = new CheckBox();
            checkbio = new CheckBox();
            btnActualizar = new Button();
            btnConfig = new Button();
            btnHistorial = new Button();
            SuspendLayout();
            // 
            // panelMap
            // 
            panelMap.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelMap.Location = new Point(278, 43);
            panelMap.Name = "panelMap";
            panelMap.Size = new Size(999, 602);
            panelMap.TabIndex = 2;
            // 
            // UserSearch
            // 
            UserSearch.Location = new Point(9, 10);
            UserSearch.Name = "UserSearch";
            UserSearch.Size = new Size(180, 23);
            UserSearch.TabIndex = 1;
            // 
            // ListUsers
            // 
            ListUsers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            ListUsers.FormattingEnabled = true;
            ListUsers.ItemHeight = 15;
            ListUsers.Location = new Point(8, 41);
            ListUsers.Name = "ListUsers";
            ListUsers.Size = new Size(263, 574);
            ListUsers.TabIndex = 0;
            // 
            // fechaSearch
            // 
            fechaSearch.Enabled = false;
            fechaSearch.Location = new Point(420, 10);
            fechaSearch.Name = "fechaSearch";
            fechaSearch.Size = new Size(130, 23);
            fechaSearch.TabIndex = 4;
            // 
            // Desde
            // 
            Desde.AutoSize = true;
            Desde.Location = new Point(568, 14);
            Desde.Name = "Desde";
            Desde.Size = new Size(39, 15);
            Desde.TabIndex = 7;
            Desde.Text = "Desde";
            // 
            // checkRuta
            // 
            checkRuta.AutoSize = true;
            checkRuta.Location = new Point(205, 12);
            checkRuta.Name = "checkRuta";
            checkRuta.Size = new Size(88, 19);
            checkRuta.TabIndex = 3;
            checkRuta.Text = "Ruta del día";
            checkRuta.UseVisualStyleBackColor = true;
            // 
            // Hasta
            // 
            Hasta.AutoSize = true;
            Hasta.Location = new Point(700, 14);
            Hasta.Name = "Hasta";
            Hasta.Size = new Size(37, 15);
            Hasta.TabIndex = 8;
            Hasta.Text = "Hasta";
            // 
            // horaHasta
            // 
            horaHasta.Enabled = false;
            horaHasta.Format = DateTimePickerFormat.Time;
            horaHasta.Location = new Point(742, 10);
            horaHasta.Name = "horaHasta";
            horaHasta.ShowUpDown = true;
            horaHasta.Size = new Size(72, 23);
            horaHasta.TabIndex = 9;
            horaHasta.Value = new DateTime(2025, 5, 21, 18, 0, 0, 0);
            // 
            // btnSearch
            // 
            btnSearch.Enabled = false;
            btnSearch.Location = new Point(830, 10);
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new Size(113, 23);
            btnSearch.TabIndex = 10;
            btnSearch.Text = "Ver Ruta";
            btnSearch.UseVisualStyleBackColor = true;
            // 
            // horaDesde
            // 
            horaDesde.Enabled = false;
            horaDesde.Format = DateTimePickerFormat.Time;
            horaDesde.Location = new Point(612, 10);
            horaDesde.Name = "horaDesde";
            horaDesde.ShowUpDown = true;
            horaDesde.Size = new Size(72, 23);
            horaDesde.TabIndex = 11;
            horaDesde.Value = new DateTime(2025, 5, 21, 8, 0, 0, 0);
            // 
            // checkVerTodo
            // 
            checkVerTodo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkVerTodo.AutoSize = true;
            checkVerTodo.Location = new Point(8, 626);
            checkVerTodo.Name = "checkVerTodo";
            checkVerTodo.Size = new Size(70, 19);
            checkVerTodo.TabIndex = 12;
            checkVerTodo.Text = "Ver todo";
            checkVerTodo.TextAlign = ContentAlignment.BottomLeft;
            checkVerTodo.UseVisualStyleBackColor = true;
            // 
            // checkbio
            // 
            checkbio.AutoSize = true;
            checkbio.Location = new Point(305, 12);
            checkbio.Name = "checkbio";
            checkbio.Size = new Size(111, 19);
            checkbio.TabIndex = 13;
            checkbio.Text = " Mostrar marcas";
            checkbio.UseVisualStyleBackColor = true;
            // 
            // btnActualizar
            // 
            btnActualizar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnActualizar.BackgroundImage = Localizzacion.Properties.Resources.download;
            btnActualizar.Location = new Point(1236, 5);
            btnActualizar.Name = "btnActualizar";
            btnActualizar.Size = new Size(32, 32);
            btnActualizar.TabIndex = 14;
            btnActualizar.Tag = "";
            btnActualizar.UseVisualStyleBackColor = true;
            btnActualizar.Click += btnActualizar_Click;
            // 
            // btnConfig
            // 
            btnConfig.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnConfig.Location = new Point(1079, 10);
            btnConfig.Name = "btnConfig";
            btnConfig.Size = new Size(110, 23);
            btnConfig.TabIndex = 15;
            btnConfig.Text = "Configuraciones";
            btnConfig.UseVisualStyleBackColor = true;
            // 
            // btnHistorial
            // 
            btnHistorial.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnHistorial.Location = new Point(955, 10);
            btnHistorial.Name = "btnHistorial";
            btnHistorial.Size = new Size(112, 23);
            btnHistorial.TabIndex = 16;
            btnHistorial.Text = "Historial sesiones";
            btnHistorial.UseVisualStyleBackColor = true;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1280, 649);
            Controls.Add(btnHistorial);
            Controls.Add(btnConfig);
            Controls.Add(btnActualizar);
            Controls.Add(checkbio);
            Controls.Add(checkVerTodo);
            Controls.Add(horaDesde);
            Controls.Add(btnSearch);
            Controls.Add(horaHasta);
            Controls.Add(panelMap);
            Controls.Add(UserSearch);
            Controls.Add(Hasta);
            Controls.Add(ListUsers);
            Controls.Add(fechaSearch);
            Controls.Add(Desde);
            Controls.Add(checkRuta);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            MinimizeBox = false;
            Name = "Form1";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Localización";
            WindowState = FormWindowState.Maximized;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
