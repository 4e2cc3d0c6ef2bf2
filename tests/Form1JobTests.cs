/*
 * Drives Form1 through its own controls for each job: listing and filtering users, the last
 * position, the route, the clock-in marks and their photos, the all-users view, the settings
 * dialog, the session history and a missing maps key. xUnit builds a new instance per test, so the
 * constructor reseeds users and personal before every test, and each test adds its own rows.
 * Results are read from the page in the map control, from the messages in _msgs and from the
 * dialogs the form opens.
 */
using System.Drawing.Imaging;

namespace Localizacion.Tests
{
    /// <summary>Each job through Form1's controls, on rows the test puts in the database stand-in.</summary>
    public class Form1JobTests
    {
        /// <summary>
        /// Messages compare as "kind: text" strings, for example "warning: Seleccione un usuario
        /// primero."
        /// </summary>
        private readonly RecordedMessages _msgs = new();

        public Form1JobTests()
        {
            Db.Reset();
            // ' Ana ' is padded, and the tests expect the list to show it as "Ana".
            Db.Exec("INSERT INTO dbo.USUARIO (UsrId, UsrNom) VALUES (1, ' Ana '), (2, 'Mariana'), (3, 'Bruno')");
            // Two companies are seeded so the origin-2 and origin-3 lists can be seen to drop
            // Fabián of T2.
            Db.Exec("INSERT INTO PERSONAL (PersId, PersEmp, PersNom) VALUES (101, 'T1', 'Diego'), (102, 'T1', 'Elena'), (201, 'T2', 'Fabián')");
        }

        /// <summary>
        /// Names in list order, read from the ListUsers items as User.
        /// </summary>
        private static string[] Names(Form form) =>
            Ui.Find<ListBox>(form, "ListUsers").Items.Cast<Localizzacion.User>().Select(u => u.Name).ToArray();

        private static void Select(Form form, string name)
        {
            var list = Ui.Find<ListBox>(form, "ListUsers");
            // Resetting to -1 first makes the next assignment a change, even when that user was
            // already selected.
            list.SelectedIndex = -1;
            list.SelectedIndex = Array.IndexOf(Names(form), name);
            // The selection draws the user's last position in the background: let it land first.
            var settled = DateTime.Now.AddSeconds(1);
            Ui.Pump(() => DateTime.Now > settled);
        }

        [Fact]
        public void User_list_origin_1_lists_every_usuario_and_other_origins_the_companys_personal()
        {
            Ui.Run(() =>
            {
                // Company T9 has no personal rows, yet origin 1 must list all three USUARIO names,
                // trimmed and in insertion order.
                var app = Ui.Open("T9", 1, _msgs);
                Ui.Pump(() => Names(app).Length == 3);
                Assert.Equal(new[] { "Ana", "Mariana", "Bruno" }, Names(app));

                // Origin 3 under T1 lists Diego and Elena only; Fabián belongs to T2.
                var mb = Ui.Open("T1", 3, _msgs);
                Ui.Pump(() => Names(mb).Length > 0);
                Assert.Equal(new[] { "Diego", "Elena" }, Names(mb));
                Assert.Empty(_msgs);
            });
        }

        [Fact]
        public void Search_box_narrows_the_list_ignoring_case()
        {
            Ui.Run(() =>
            {
                var form = Ui.Open("T1", 1, _msgs);
                Ui.Pump(() => Names(form).Length == 3);
                // Upper-case "ANA" matches Ana and Mariana but not Bruno, so the filter ignores
                // case and matches inside a name.
                Ui.Find<TextBox>(form, "UserSearch").Text = "ANA";
                Ui.Pump(() => Names(form).Length == 2);
                Assert.Equal(new[] { "Ana", "Mariana" }, Names(form));
            });
        }

        [Fact]
        public void Selecting_a_user_shows_the_newest_point_of_the_origin_or_the_empty_map()
        {
            // Four rows for user 1 differ in day, hour and last argument; the page must show only
            // the -33.5 one.
            Db.Point(1, "T1", Db.Today.AddDays(-1), "10:00", "-31.5", "-58.5", 1);
            Db.Point(1, "T1", Db.Today, "09:00", "-32.5", "-58.5", 1);
            Db.Point(1, "T1", Db.Today, "08:00", "-33.5", "-58.5", null);
            Db.Point(1, "T1", Db.Today.AddDays(1), "07:00", "-35.5", "-58.5", 2);
            Ui.Run(() =>
            {
                var form = Ui.Open("T1", 1, _msgs);
                Ui.Pump(() => Names(form).Length == 3);
                Select(form, "Ana");
                // BuildMarkerMap writes exactly one "var p = ", so the page holds a single point.
                var page = Ui.WaitPage(form, p => p.Contains("var p = "));
                Assert.Contains("var p = { lat: -33.5, lng: -58.5 };", page);
                Assert.Contains("'Última posición de Ana'", page);

                Select(form, "Bruno");
                // Bruno has no rows, so the whole page must equal the empty map built with
                // "test-key", compared with LF line ends.
                Ui.WaitPage(form, p => p == new GoogleMapService().GetEmptyMap("test-key").Replace("\r\n", "\n"));
            });
        }

        [Fact]
        public void Route_of_the_day_draws_the_range_in_time_order_and_refuses_bad_input()
        {
            // Expected route for 08:00–18:00 is 09:15 (-34.1) then 15:30 (-34.3). The 07:00 and
            // 19:00 rows fall outside the hours, the "sin señal" latitude gives no point, and the
            // 10:00 row with last argument 1 is left out. Order follows the hour, not insertion.
            Db.Point(101, "T1", Db.Today, "15:30", "-34.3", "-58.3", 2);
            Db.Point(101, "T1", Db.Today, "07:00", "-34.0", "-58.0", 2);
            Db.Point(101, "T1", Db.Today, "09:15", "-34.1", "-58.1", 2);
            Db.Point(101, "T1", Db.Today, "12:00", "sin señal", "-58.2", 2);
            Db.Point(101, "T1", Db.Today, "19:00", "-34.4", "-58.4", 2);
            Db.Point(101, "T1", Db.Today, "10:00", "-34.9", "-58.9", 1);
            Ui.Run(() =>
            {
                var form = Ui.Open("T1", 2, _msgs);
                Ui.Pump(() => Names(form).Length == 2);
                var list = Ui.Find<ListBox>(form, "ListUsers");
                // With no user selected, the first search must stop at the warning.
                list.SelectedIndex = -1;
                Ui.Find<CheckBox>(form, "checkRuta").Checked = true;
                Ui.Find<DateTimePicker>(form, "fechaSearch").Value = Db.Today;
                Ui.Find<DateTimePicker>(form, "horaDesde").Value = Db.Today.AddHours(8);
                Ui.Find<DateTimePicker>(form, "horaHasta").Value = Db.Today.AddHours(18);
                var search = Ui.Find<Button>(form, "btnSearch");
                search.PerformClick();
                Assert.Equal("warning: Seleccione un usuario primero.", _msgs.Last());

                Select(form, "Diego");
                search.PerformClick();
                var page = Ui.WaitPage(form, p => p.Contains("path.push"));
                var pushes = System.Text.RegularExpressions.Regex.Matches(page, @"path\.push\(\{ lat: (\S+),");
                Assert.Equal(new[] { "-34.1", "-34.3" }, pushes.Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));

                // An end of 07:00 is before the 08:00 start.
                Ui.Find<DateTimePicker>(form, "horaHasta").Value = Db.Today.AddHours(7);
                search.PerformClick();
                Assert.Equal("warning: La hora final no puede ser menor al inicial", _msgs.Last());

                // Five days back holds no rows; with the end hour valid again, the expected
                // message is the empty-range notice.
                Ui.Find<DateTimePicker>(form, "fechaSearch").Value = Db.Today.AddDays(-5);
                Ui.Find<DateTimePicker>(form, "horaHasta").Value = Db.Today.AddHours(18);
                search.PerformClick();
                // Three messages in all: the two warnings and this notice.
                Ui.Pump(() => _msgs.Count == 3);
                Assert.Equal("info: No hay registros de recorrido en ese rango.", _msgs.Last());
            });
        }

        [Fact]
        public void Marks_of_the_day_show_by_type_and_a_click_opens_the_photo_or_says_there_is_none()
        {
            // The same 8×6 JPEG is stored in two shapes: raw bytes after two leading junk bytes,
            // and UTF-16 text holding "foto:" plus the Base64 of the JPEG. Both must open as 8×6
            // images.
            var jpeg = new MemoryStream();
            new Bitmap(8, 6).Save(jpeg, ImageFormat.Jpeg);
            var junkFirst = new byte[] { 0, 0x20 }.Concat(jpeg.ToArray()).ToArray();
            var base64Text = System.Text.Encoding.Unicode.GetBytes("foto:" + Convert.ToBase64String(jpeg.ToArray()));
            const string insert = "INSERT INTO HORABIO (Horabiopers, HorabioEmp, Horabiodia, HorabioHora, HorabioLat, HorabioLon, HorabioApp, HoraBioOri, HoraBioFoto) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)";
            // Ordered by hour, the "mb" marks are 08:05 (type 1, junk-first bytes), 12:00 (type 2,
            // Base64 text) and 17:30 (type 2, no photo), which gives indices 0, 1 and 2. The 09:00
            // row from "web" must not appear.
            Db.Exec(insert, 101, "T1", Db.Today, "17:30:00", "-34.2", "-58.2", "2", "mb", null);
            Db.Exec(insert, 101, "T1", Db.Today, "12:00:00", "-34.4", "-58.4", "2", "mb", base64Text);
            Db.Exec(insert, 101, "T1", Db.Today, "08:05:00", "-34.1", "-58.1", "1", "mb", junkFirst);
            Db.Exec(insert, 101, "T1", Db.Today, "09:00:00", "-34.3", "-58.3", "1", "web", null);
            Ui.Run(() =>
            {
                var form = Ui.Open("T1", 2, _msgs);
                Ui.Pump(() => Names(form).Length == 2);
                Select(form, "Diego");
                Ui.Find<CheckBox>(form, "checkbio").Checked = true;
                Ui.Find<DateTimePicker>(form, "fechaSearch").Value = Db.Today;
                Ui.Find<Button>(form, "btnSearch").PerformClick();
                var page = Ui.WaitPage(form, p => p.Contains("postMessage"));
                // Js writes "</" as "<\/", so the bold tag closes as <\/b>.
                Assert.Contains("addMarker({ lat: -34.1, lng: -58.1 }, null, '<b>Tipo 1<\\/b><br/>", page);
                // Index 0 is the 08:05 type-1 mark and index 2 is the 17:30 type-2 mark.
                Assert.Contains("'1')\n        .addListener('click', function () { window.chrome.webview.postMessage(0); });", page);
                Assert.Contains("'2')\n        .addListener('click', function () { window.chrome.webview.postMessage(2); });", page);
                Assert.DoesNotContain("-34.3", page);

                var shown = new List<Size>();
                // Each photo window must hold exactly one PictureBox, and the size of its image is
                // recorded.
                var dialogs = Ui.OnDialogs(form, d => shown.Add(d.Controls.OfType<PictureBox>().Single().Image.Size));
                // Posting "0" raises WebMessageReceived, as a click on the first marker would.
                Ui.WebView(form).CoreWebView2.PostWebMessageFromPage("0");
                Ui.Pump(() => shown.Count == 1);
                Ui.WebView(form).CoreWebView2.PostWebMessageFromPage("1");
                Ui.Pump(() => shown.Count == 2);
                Assert.Equal(new[] { "Foto Biomarker", "Foto Biomarker" }, dialogs);
                Assert.Equal(new[] { new Size(8, 6), new Size(8, 6) }, shown);

                // Index 2 is sent as a JSON string rather than a number; that mark has a null
                // photo.
                Ui.WebView(form).CoreWebView2.PostWebMessageFromPage("\"2\"");
                Ui.Pump(() => _msgs.Count > 0);
                // Single also proves no earlier message was shown in this test.
                Assert.Equal("info: No hay foto disponible.", _msgs.Single());
            });
        }

        [Fact]
        public void Ver_todo_shows_every_listed_users_last_position()
        {
            // Ana and Bruno have a row each; Mariana has none and must get no marker.
            Db.Point(1, "T1", Db.Today, "09:00", "-34.1", "-58.1", 1);
            Db.Point(3, "T1", Db.Today, "10:00", "-34.3", "-58.3", null);
            Ui.Run(() =>
            {
                var form = Ui.Open("T1", 1, _msgs);
                Ui.Pump(() => Names(form).Length == 3);
                Ui.Find<CheckBox>(form, "checkVerTodo").Checked = true;
                var page = Ui.WaitPage(form, p => p.Contains("addMarker({"));
                // The info text wraps the name in strong tags, and Js escapes the closing tag.
                Assert.Contains("addMarker({ lat: -34.1, lng: -58.1 }, null, '<strong>Ana<\\/strong><br/>", page);
                Assert.Contains("addMarker({ lat: -34.3, lng: -58.3 }, null, '<strong>Bruno<\\/strong><br/>", page);
                // Split yields one piece more than the number of separators, hence the minus one.
                Assert.Equal(2, page.Split(new[] { "addMarker({" }, StringSplitOptions.None).Length - 1);
            });
        }

        [Fact]
        public void Settings_are_saved_and_read_back_and_the_history_button_follows_cierre_sesion()
        {
            Ui.Run(() =>
            {
                var form = Ui.Open("T1", 2, _msgs);
                var config = Ui.Find<Button>(form, "btnConfig");
                var historial = Ui.Find<Button>(form, "btnHistorial");
                var loaded = new List<string>();
                // Each APP_CONFIG row becomes three digits in column order, with rows joined by
                // commas. Results like "101" with no comma show the table holds a single row after
                // each save.
                string Stored() => (string)Db.Scalar("SELECT string_agg(ControlUbicacion::int || '' || SolicitarPermisos::int || CierreSesion::int, ',') FROM APP_CONFIG");
                Ui.OnDialogs(form, d =>
                {
                    var boxes = new[] { "chkControlUbicacion", "chkSolicitarPermisos", "chkCierreSesion" }.Select(n => Ui.Find<CheckBox>(d, n)).ToArray();
                    loaded.Add(string.Concat(boxes.Select(b => b.Checked ? "1" : "0")));
                    boxes[0].Checked = true;
                    boxes[1].Checked = false;
                    // Opening 1 saves 1,0,1, opening 2 saves 1,0,0, and opening 3 checks 1,0,1 but
                    // cancels.
                    boxes[2].Checked = loaded.Count != 2;
                    Ui.Find<Button>(d, loaded.Count == 3 ? "btnCancelar" : "btnGuardar").PerformClick();
                });

                config.PerformClick();
                Assert.Equal("101", Stored());
                Assert.True(historial.Visible);

                config.PerformClick();
                Assert.Equal("100", Stored());
                Assert.False(historial.Visible);

                // Cancel writes nothing, so the history button stays hidden, since the last stored
                // CierreSesion was false.
                config.PerformClick();
                Assert.False(historial.Visible);
                Assert.Equal(new[] { "000", "101", "100" }, loaded);
            });
        }

        [Fact]
        public void Session_history_lists_the_companys_rows_newest_first_within_the_dates()
        {
            // CierreSesion is TRUE for T1, so the history button must turn visible once the form
            // has read it.
            Db.Exec("INSERT INTO APP_CONFIG VALUES ('T1', FALSE, FALSE, TRUE)");
            // The rows are 101 three days back at 08:00, 102 and 101 one day back at 09:00 and
            // 18:00, and a T2 row today that must never show.
            const string insert = "INSERT INTO BIOAPPHIST (PersId, PersEmp, PersNom, Fecha, hora, TipoSesion) VALUES (?, ?, 'x', ?, ?, 'Inicio')";
            Db.Exec(insert, 101, "T1", Db.Today.AddDays(-3), "08:00");
            Db.Exec(insert, 102, "T1", Db.Today.AddDays(-1), "09:00");
            Db.Exec(insert, 101, "T1", Db.Today.AddDays(-1), "18:00");
            Db.Exec(insert, 201, "T2", Db.Today, "07:00");
            Ui.Run(() =>
            {
                var form = Ui.Open("T1", 2, _msgs);
                var historial = Ui.Find<Button>(form, "btnHistorial");
                Ui.Pump(() => historial.Visible);
                var rows = new List<string>();
                Ui.OnDialogs(form, d =>
                {
                    var grid = Ui.Find<DataGridView>(d, "gridHistorial");
                    // Each row is written as days before today / hour, for example "1/18" for
                    // yesterday at 18:00.
                    string Shown() => string.Join(" ", ((List<BioAppHist>)grid.DataSource).Select(h => $"{(Db.Today - h.Fecha).Days}/{h.Hora.Hours}"));
                    rows.Add(Shown());
                    Ui.Find<CheckBox>(d, "chkDesde").Checked = true;
                    // A lower bound two days back drops the 3/8 row.
                    Ui.Find<DateTimePicker>(d, "fechaDesde").Value = Db.Today.AddDays(-2);
                    Ui.Find<Button>(d, "btnBuscar").PerformClick();
                    rows.Add(Shown());
                    Ui.Find<CheckBox>(d, "chkHasta").Checked = true;
                    // Desde and Hasta are both two days back, a day with no rows, so the grid is
                    // empty and the join gives "".
                    Ui.Find<DateTimePicker>(d, "fechaHasta").Value = Db.Today.AddDays(-2);
                    Ui.Find<Button>(d, "btnBuscar").PerformClick();
                    rows.Add(Shown());
                });
                historial.PerformClick();
                Assert.Equal(new[] { "1/18 1/9 3/8", "1/18 1/9", "" }, rows);
            });
        }

        [Fact]
        public void A_missing_maps_key_warns_instead_of_drawing()
        {
            // An empty key must stop the map: one warning and a page left blank.
            Ui.SetSetting("GoogleMapsApiKey", "");
            try
            {
                Ui.Run(() =>
                {
                    var form = Ui.Open("T1", 2, _msgs);
                    Assert.Equal("warning: La clave GoogleMapsApiKey no está configurada.", _msgs.Single());
                    Assert.Equal("", Ui.Page(form));
                });
            }
            finally
            {
                // Restored in finally because the other tests build pages with "test-key".
                Ui.SetSetting("GoogleMapsApiKey", "test-key");
            }
        }
    }
}
