/*
 * Shows the company's session history in a read-only grid. Buscar turns the two check boxes and
 * date pickers into optional bounds and passes them to FetchSessionHistory. It runs once from the
 * constructor and again on each Buscar click.
 */
using Localizzacion;

namespace Localizacion
{
    /// <summary>
    /// Lists the company's sign-in history, newest first. An unchecked Desde or Hasta leaves that
    /// side open.
    /// </summary>
    public class HistorialSesionesForm : Form
    {
        private readonly PersonRepository _repo;

        private CheckBox chkDesde;
        private DateTimePicker fechaDesde;
        private CheckBox chkHasta;
        private DateTimePicker fechaHasta;
        private Button btnBuscar;
        private DataGridView gridHistorial;

        public HistorialSesionesForm(PersonRepository repo)
        {
            _repo = repo ?? throw new ArgumentNullException(nameof(repo));

            InitializeComponent();

            btnBuscar.Click += (s, e) => Buscar();
            Buscar();
        }

        private void Buscar()
        {
            // Date drops the picker's time of day, so each bound is a whole day.
            DateTime? desde = chkDesde.Checked ? fechaDesde.Value.Date : null;
            DateTime? hasta = chkHasta.Checked ? fechaHasta.Value.Date : null;
            gridHistorial.DataSource = _repo.FetchSessionHistory(desde, hasta);
        }

        private void InitializeComponent()
        {
            chkDesde = new CheckBox();
            fechaDesde = new DateTimePicker();
            chkHasta = new CheckBox();
            fechaHasta = new DateTimePicker();
            btnBuscar = new Button();
            gridHistorial = new DataGridView();
            SuspendLayout();
            // 
            // chkDesde
            // 
            chkDesde.AutoSize = true;
            chkDesde.Location = new Point(12, 14);
            chkDesde.Name = "chkDesde";
            chkDesde.TabIndex = 0;
            chkDesde.Text = "Desde";
            // 
            // fechaDesde
            // 
            fechaDesde.Format = DateTimePickerFormat.Short;
            fechaDesde.Location = new Point(80, 10);
            fechaDesde.Name = "fechaDesde";
            fechaDesde.Size = new Size(110, 23);
            fechaDesde.TabIndex = 1;
            // 
            // chkHasta
            // 
            chkHasta.AutoSize = true;
            chkHasta.Location = new Point(210, 14);
            chkHasta.Name = "chkHasta";
            chkHasta.TabIndex = 2;
            chkHasta.Text = "Hasta";
            // 
            // fechaHasta
            // 
            fechaHasta.Format = DateTimePickerFormat.Short;
            fechaHasta.Location = new Point(276, 10);
            fechaHasta.Name = "fechaHasta";
            fechaHasta.Size = new Size(110, 23);
            fechaHasta.TabIndex = 3;
            // 
            // btnBuscar
            // 
            btnBuscar.Location = new Point(404, 10);
            btnBuscar.Name = "btnBuscar";
            btnBuscar.Size = new Size(90, 23);
            btnBuscar.TabIndex = 4;
            btnBuscar.Text = "Buscar";
            // 
            // gridHistorial
            // 
            gridHistorial.AllowUserToAddRows = false;
            gridHistorial.AllowUserToDeleteRows = false;
            gridHistorial.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gridHistorial.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridHistorial.Location = new Point(12, 44);
            gridHistorial.Name = "gridHistorial";
            gridHistorial.ReadOnly = true;
            gridHistorial.Size = new Size(760, 400);
            gridHistorial.TabIndex = 5;
            // 
            // HistorialSesionesForm
            // 
            ClientSize = new Size(784, 456);
            Controls.Add(chkDesde);
            Controls.Add(fechaDesde);
            Controls.Add(chkHasta);
            Controls.Add(fechaHasta);
            Controls.Add(btnBuscar);
            Controls.Add(gridHistorial);
            MinimizeBox = false;
            Name = "HistorialSesionesForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Historial de sesiones";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
