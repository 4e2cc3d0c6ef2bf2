/*
 * Reads and writes tracking data over ODBC through a file DSN: user lists, location routes, the
 * latest location, HORABIO points with photos, session history, and a per-company settings row.
 * Each method opens and disposes its own connection, so calls are independent and need no
 * particular order. The company id and origin mode taken from the configuration at construction
 * scope the queries, and origin mode 1 switches both the user source and the location-origin
 * filter. Failures are shown in a message box and swallowed, so callers receive an empty or
 * partial list, null, or false instead of an exception.
 */
namespace Localizzacion
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Data.Odbc;
    using System.Threading;
    using Localizacion;

    public class PersonRepository
    {
        /// <summary>
        /// FileDSN connection string built once in the constructor; each method opens a fresh
        /// connection with it.
        /// </summary>
        private readonly string _connectionString;
        /// <summary>
        /// Company id, bound as an 8-character Char parameter wherever a query filters by company.
        /// </summary>
        private readonly string _empId;
        /// <summary>
        /// Origin mode. A value of 1 reads users from USUARIO and accepts location rows with
        /// UbiOriApp 1 or NULL; any other value reads PERSONAL for the company and accepts only
        /// UbiOriApp 2.
        /// </summary>
        private readonly int _origenApp;

        /// <summary>
        /// Validates both arguments before reading anything, so a blank DSN file name or a null
        /// configuration fails here rather than at the first query.
        /// </summary>
        public PersonRepository(string dsnFileName, Configuracion config)
        {
            if (string.IsNullOrWhiteSpace(dsnFileName))
                throw new ArgumentException("DsnFileName no está configurado en App.config", nameof(dsnFileName));

            if (config == null)
                throw new ArgumentNullException(nameof(config));

            _empId    = config.EmpId;
            _origenApp = config.OrigenApp;

            // The DSN file is resolved against the application's base directory rather than the
            // current working directory, so the file must sit beside the executable.
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            var dsnPath   = Path.Combine(directory, dsnFileName);
            _connectionString = $"FileDSN={dsnPath}";
        }

        /// <summary>
        /// Returns id and trimmed-name pairs from the source chosen by origin mode. A cancellation
        /// request stops reading and returns the rows gathered so far. Because the list is declared
        /// outside the try, an error partway through also returns a partial list after the message
        /// box.
        /// </summary>
        public List<User> FetchUsers(CancellationToken ct)
        {
            var list = new List<User>();

            const string sqlMB = @"SELECT PersId, PersNom AS UsrNom FROM PERSONAL WHERE PersEmp = ?";
            const string sqlApp = @"SELECT UsrId, UsrNom FROM SIGA.dbo.USUARIO";

            string sql = (_origenApp == 1) ? sqlApp : sqlMB;

            try
            {
                using var conn = new OdbcConnection(_connectionString);
                conn.Open();
                using var cmd = new OdbcCommand(sql, conn);
                // Only the PERSONAL query contains a ? placeholder, so the company parameter is
                // bound only in that mode.
                if (_origenApp != 1)
                {
                    cmd.Parameters.Add("emp", OdbcType.Char, 8).Value = _empId;
                }

                using var rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    if (ct.IsCancellationRequested) break;
                    // Column 0 must be an integer and column 1 non-null text; otherwise the getter
                    // throws and the catch ends the read.
                    list.Add(new User
                    {
                        Id = rdr.GetInt32(0),
                        Name = rdr.GetString(1).Trim()
                    });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar usuarios:\n{ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return list;
        }

        /// <summary>
        /// Returns the parsed points for one user, company and day whose trimmed time text falls
        /// between desde and hasta inclusive, ordered by that text.
        /// </summary>
        public List<GeoLocation> FetchRoute(int userId, DateTime fecha, TimeSpan desde, TimeSpan hasta, CancellationToken ct)
        {
            var points = new List<GeoLocation>();

            // Condición UbiOriApp según modo
            string oriAppCond = (_origenApp == 1) ? "(UbiOriApp= 1 OR UbiOriApp IS NULL)" : "UbiOriApp=2";

            try
            {
                using var conn = new OdbcConnection(_connectionString);
                conn.Open();

                // Only oriAppCond is interpolated, and it is one of two fixed strings; every
                // caller value goes through positional parameters bound in the order the
                // placeholders appear.
                string sql = $@"
                    SELECT UbiLat, UbiLon, UbiFec, UbiHora, bateria
                      FROM UBICACION
                     WHERE UbiUsr = ?
                       AND UbiEmp = ?
                       AND UbiFec = ?
                       AND LTRIM(RTRIM(UbiHora)) >= ?
                       AND LTRIM(RTRIM(UbiHora)) <= ?
                       AND {oriAppCond}
                  ORDER BY LTRIM(RTRIM(UbiHora))";

                using var cmd = new OdbcCommand(sql, conn);

                // Parámetros según orden en SQL
                // 1) UbiUsr = ?   2) UbiEmp = ?   3) UbiFec = ?
                // 4) UbiHora>= ?  5) UbiHora<= ?
                cmd.Parameters.Add("usr", OdbcType.Int).Value    = userId;
                cmd.Parameters.Add("emp", OdbcType.Char, 8).Value = _empId;
                cmd.Parameters.Add("fec", OdbcType.DateTime).Value    = fecha;
                // Times are compared as trimmed text, so they are sent zero-padded as hh:mm. For
                // example, 8 h 5 min becomes "08:05", which sorts before "17:30" character by
                // character just as the times do.
                cmd.Parameters.Add("desde", OdbcType.Char, 5).Value = desde.ToString(@"hh\:mm");
                cmd.Parameters.Add("hasta", OdbcType.Char, 5).Value = hasta.ToString(@"hh\:mm");

                using var rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    if (ct.IsCancellationRequested) break;

                    // Rows whose latitude or longitude text does not parse as an invariant-culture
                    // number are skipped silently and do not end the read.
                    if (double.TryParse(rdr.GetString(0), System.Globalization.NumberStyles.Any,
                                        System.Globalization.CultureInfo.InvariantCulture, out var lat) &&
                        double.TryParse(rdr.GetString(1), System.Globalization.NumberStyles.Any,
                                        System.Globalization.CultureInfo.InvariantCulture, out var lon))
                    {
                        points.Add(new GeoLocation
                        {
                            Latitude  = lat,
                            Longitude = lon,
                            Timestamp = rdr.GetDateTime(2),
                            Hora      = rdr.GetString(3),
                            Battery   = rdr.GetDouble(4),
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"Error al obtener la ruta:\n{ex.Message}",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return points;
        }

        /// <summary>
        /// Returns the newest location for the user and company, or null when there is no row,
        /// cancellation was requested, the coordinates do not parse, or the query fails.
        /// </summary>
        public GeoLocation FetchLastLocation(int userId, CancellationToken ct)
        {
            // Condición UbiOriApp según modo
            string oriAppCond = (_origenApp == 1) ? "(UbiOriApp=1 OR UbiOriApp IS NULL)" : "UbiOriApp=2";

            try
            {
                using var conn = new OdbcConnection(_connectionString);
                conn.Open();

                // Newest is decided by UbiFec first, with UbiId as the tie-breaker, so two rows on
                // the same date resolve to the higher id; UbiHora plays no part in the order.
                var sql = $@"
                    SELECT TOP 1 UbiLat, UbiLon, UbiFec, UbiHora, bateria
                      FROM UBICACION
                     WHERE UbiUsr = ?
                       AND UbiEmp = ?
                       AND {oriAppCond}
                  ORDER BY UbiFec DESC, UbiId DESC";

                using var cmd = new OdbcCommand(sql, conn);
                cmd.Parameters.Add("usr", OdbcType.Int).Value    = userId;
                cmd.Parameters.Add("emp", OdbcType.Char, 8).Value = _empId;

                using var rdr = cmd.ExecuteReader();
                // With TOP 1 there is at most one row, so cancellation is checked only once, after
                // that row is read.
                if (!rdr.Read() || ct.IsCancellationRequested) return null;

                if (!double.TryParse(rdr.GetString(0), System.Globalization.NumberStyles.Any,
                                    System.Globalization.CultureInfo.InvariantCulture, out var lat) ||
                    !double.TryParse(rdr.GetString(1), System.Globalization.NumberStyles.Any,
                                    System.Globalization.CultureInfo.InvariantCulture, out var lon))
                    return null;

                return new GeoLocation
                {
                    Latitude  = lat,
                    Longitude = lon,
                    Timestamp = rdr.GetDateTime(2),
                    Hora      = rdr.GetString(3),
                    Battery   = rdr.GetDouble(4),
                };
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"Error al obtener última ubicación:\n{ex.Message}",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }


        /// <summary>
        /// Recupera los puntos biomarker (ori = 'mb') para un usuario en una fecha dada.
        /// </summary>
        public List<HoraBio> FetchHoraBio(int userId, DateTime fecha, CancellationToken ct)
        {
            // Rows come back ordered by HorabioApp and then by trimmed time text. A row is kept
            // only if latitude, longitude, time and HorabioApp all parse, and the HorabioApp
            // integer becomes Tipo.
            var list = new List<HoraBio>();

            try
            {
                using var conn = new OdbcConnection(_connectionString);
                conn.Open();

                const string sql = @"
    SELECT HorabioLat, HorabioLon, Horabiodia, HorabioHora, HorabioApp, HoraBioFoto
      FROM HORABIO
     WHERE Horabiopers = ?
       AND HorabioEmp = ?
       AND Horabiodia = ?
       AND HoraBioOri = 'mb'
  ORDER BY HorabioApp, LTRIM(RTRIM(HorabioHora))";

                using var cmd = new OdbcCommand(sql, conn);
                // Parámetros en el mismo orden que aparecen en el SQL
                cmd.Parameters.Add("usr", OdbcType.Int).Value = userId;
                cmd.Parameters.Add("emp", OdbcType.Char, 8).Value = _empId;
                cmd.Parameters.Add("fec", OdbcType.DateTime).Value = fecha;

                using var rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    if (ct.IsCancellationRequested) break;

                    // Lat/Lon vienen como texto en BD
                    if (double.TryParse(rdr.GetString(0), System.Globalization.NumberStyles.Any,
                                        System.Globalization.CultureInfo.InvariantCulture, out var lat) &&
                        double.TryParse(rdr.GetString(1), System.Globalization.NumberStyles.Any,
                                        System.Globalization.CultureInfo.InvariantCulture, out var lon) &&
                        TimeSpan.TryParse(rdr.GetString(3), out var horaSpan) &&
                        int.TryParse(rdr.GetString(4).Trim(), out var tipoPuntoInt)
                        )
                    {
                        // -- Leer la BLOB de la foto (puede estar vacío):
                        byte[] fotoBytes = null;
                        // A NULL photo column stays a null array instead of failing on the cast.
                        if (!rdr.IsDBNull(5))
                        {
                            fotoBytes = (byte[])rdr.GetValue(5);
                        }

                        // ---- BORRAR lo que haya antes del marcador JPEG ----
                        if (fotoBytes != null && fotoBytes.Length > 4)
                        {
                            int start = -1;
                            // The scan stops at the first FF D8 pair, the JPEG start-of-image
                            // marker. For example, bytes 00 01 02 FF D8 FF E0 give start 3, and
                            // the array becomes FF D8 FF E0. Data already beginning with FF D8
                            // gives start 0 and is left as is, as are arrays of four bytes or
                            // fewer.
                            for (int i = 0; i + 1 < fotoBytes.Length; i++)
                            {
                                // JPEG empieza en FF D8
                                if (fotoBytes[i] == 0xFF && fotoBytes[i + 1] == 0xD8)
                                {
                                    start = i;
                                    break;
                                }
                            }
                            if (start > 0)
                            {
                                // Cortamos todo antes de FF D8
                                fotoBytes = fotoBytes.Skip(start).ToArray();
                            }
                            // Si no encontramos marcador, dejamos fotoBytes sin tocar
                        }

                        list.Add(new HoraBio
                        {
                            Latitude = lat,
                            Longitude = lon,
                            Date = rdr.GetDateTime(2),
                            Time = horaSpan,
                            Tipo = tipoPuntoInt,
                            Foto = fotoBytes
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar puntos Biomarker:\n{ex.Message}",
                                "Error BD", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return list;
        }

        /// <summary>
        /// Lists session history rows for the company, newest first, optionally bounded by
        /// inclusive start and end dates. It takes no cancellation token, so it reads until the
        /// reader ends or a row fails.
        /// </summary>
        public List<BioAppHist> FetchSessionHistory(DateTime? desde, DateTime? hasta)
        {
            var list = new List<BioAppHist>();

            try
            {
                using var conn = new OdbcConnection(_connectionString);
                conn.Open();

                string sql = @"
                    SELECT PersId, PersEmp, PersNom, Fecha, hora, latitud, longitud, TipoSesion
                      FROM BIOAPPHIST
                     WHERE PersEmp = ?";

                // Each filter is appended only when its bound is given, and the parameters below
                // are added under the same conditions and in the same order so each ? receives the
                // right value. For example, with only hasta the SQL ends in PersEmp = ? AND Fecha
                // <= ? and receives emp, then hasta.
                if (desde.HasValue)  sql += " AND Fecha >= ?";
                if (hasta.HasValue)  sql += " AND Fecha <= ?";
                sql += " ORDER BY Fecha DESC, hora DESC";

                using (var cmd = new OdbcCommand(sql, conn))
                {
                    cmd.Parameters.Add("emp", OdbcType.Char, 8).Value = _empId;
                    // Both bounds are reduced to their date part, so the time of day carried by
                    // desde or hasta is ignored.
                    if (desde.HasValue) cmd.Parameters.Add("desde", OdbcType.Date).Value = desde.Value.Date;
                    if (hasta.HasValue) cmd.Parameters.Add("hasta", OdbcType.Date).Value = hasta.Value.Date;

                    using var rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        // Fecha may come back as a DateTime or as text. Text is parsed with the
                        // current culture, and anything else falls back to DateTime.MinValue, so
                        // the row is kept rather than dropped.
                        object rawFecha = rdr.GetValue(3);
                        DateTime fechaVal;
                        if (rawFecha is DateTime dtObj)
                        {
                            fechaVal = dtObj;
                        }
                        else if (rawFecha is string strFecha && DateTime.TryParse(strFecha, out var parsedF))
                        {
                            fechaVal = parsedF;
                        }
                        else
                        {
                            fechaVal = DateTime.MinValue;
                        }

                        // Hora follows the same pattern and falls back to TimeSpan.Zero.
                        object rawHora = rdr.GetValue(4);
                        TimeSpan horaVal;
                        if (rawHora is TimeSpan tsObj)
                        {
                            horaVal = tsObj;
                        }
                        else if (rawHora is string strHora && TimeSpan.TryParse(strHora, out var parsedH))
                        {
                            horaVal = parsedH;
                        }
                        else
                        {
                            horaVal = TimeSpan.Zero;
                        }

                        // PersId, PersEmp and PersNom are read without null checks, so a NULL in
                        // any of them ends the read through the catch; the last three columns map
                        // NULL to null.
                        list.Add(new BioAppHist
                        {
                            PersId     = rdr.GetInt32(0),
                            PersEmp    = rdr.GetString(1).Trim(),
                            PersNom    = rdr.GetString(2).Trim(),
                            Fecha      = fechaVal,
                            Hora       = horaVal,
                            Latitud    = rdr.IsDBNull(5) ? null : rdr.GetString(5).Trim(),
                            Longitud   = rdr.IsDBNull(6) ? null : rdr.GetString(6).Trim(),
                            TipoSesion = rdr.IsDBNull(7) ? null : rdr.GetString(7).Trim(),
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"Error al cargar el historial de sesiones:\n{ex.Message}", "Error BD", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            return list;
        }

        /// <summary>
        /// Carga el AppConfig para la empresa configurada (_empId).
        /// </summary>
        public AppConfig FetchAppConfig()
        {
            // Returns null both when the company has no APP_CONFIG row and when the query fails,
            // so callers cannot tell the two cases apart; only the first matching row is read.
            try
            {
                using var conn = new OdbcConnection(_connectionString);
                conn.Open();

                string sql = @"
                    SELECT ControlUbicacion, SolicitarPermisos, CierreSesion
                      FROM APP_CONFIG
                     WHERE Empresa = ?";

                using (var cmd = new OdbcCommand(sql, conn))
                {
                    cmd.Parameters.Add("emp", OdbcType.Char, 8).Value = _empId;

                    using var rdr = cmd.ExecuteReader();
                    if (!rdr.Read())
                        return null; // Si no existe fila para esa empresa, devolvemos null

                    return new AppConfig
                    {
                        ControlUbicacion = rdr.GetBoolean(0),
                        SolicitarPermisos = rdr.GetBoolean(1),
                        CierreSesion = rdr.GetBoolean(2)
                    };
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar la configuración:\n{ex.Message}",
                    "Error BD", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Guarda el AppConfig para la empresa (3 campos bit).
        /// </summary>
        public bool SaveAppConfig(AppConfig config)
        {
            // The null check sits outside the try, so it reaches the caller as an exception
            // instead of a message box.
            if (config == null) throw new ArgumentNullException(nameof(config));

            try
            {
                using var conn = new OdbcConnection(_connectionString);
                conn.Open();

                // “UPSERT” tipo SQL Server: si existe la fila, haz UPDATE; si no, INSERT
                const string sql = @"
                    IF EXISTS (SELECT 1 FROM APP_CONFIG WHERE Empresa = ?)
                        UPDATE APP_CONFIG
                           SET ControlUbicacion = ?, SolicitarPermisos = ?, CierreSesion = ?
                         WHERE Empresa = ?
                    ELSE
                        INSERT INTO APP_CONFIG (Empresa, ControlUbicacion, SolicitarPermisos, CierreSesion)
                        VALUES (?, ?, ?, ?)";

                // The IF EXISTS ... ELSE batch is sent as a single command. Positional ?
                // placeholders mean each value is bound once per occurrence, nine in total.
                using var cmd = new OdbcCommand(sql, conn);

                // Parameters follow the placeholders in text order: the company for the EXISTS
                // test, then the three flags and the company for the UPDATE, then the company and
                // the three flags for the INSERT.
                cmd.Parameters.Add("emp",    OdbcType.Char, 8).Value = _empId;
                cmd.Parameters.Add("ctl",    OdbcType.Bit).Value = config.ControlUbicacion;
                cmd.Parameters.Add("per",    OdbcType.Bit).Value = config.SolicitarPermisos;
                cmd.Parameters.Add("cie",    OdbcType.Bit).Value = config.CierreSesion;
                cmd.Parameters.Add("emp2",   OdbcType.Char, 8).Value = _empId; // para el UPDATE
                cmd.Parameters.Add("emp3",   OdbcType.Char, 8).Value = _empId; // para el INSERT
                cmd.Parameters.Add("ctl2",   OdbcType.Bit).Value = config.ControlUbicacion;
                cmd.Parameters.Add("per2",   OdbcType.Bit).Value = config.SolicitarPermisos;
                cmd.Parameters.Add("cie2",   OdbcType.Bit).Value = config.CierreSesion;

                // True means the batch ran without an exception; the affected row count is not
                // checked.
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al guardar la configuración:\n{ex.Message}",
                    "Error BD", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
