/*
 * Shows the company's three APP_CONFIG flags as check boxes and writes them back. The constructor
 * loads the stored row into the boxes, or a default AppConfig when the repository returns null.
 * Guardar builds a new AppConfig from the boxes and saves it. Only a successful save updates
 * CierreSesionHabilitado and closes the dialog with OK; Cancelar closes it with Cancel and writes
 * nothing.
 */
using Localizzacion;

namespace Localizacion
{
    /// <summary>
    /// Edits the company's APP_CONFIG row. CierreSesionHabilitado is the stored CierreSesion value,
    /// as last loaded or saved.
    /// </summary>
    public class AppConfigForm : Form
    {
        private readonly PersonRepository _repo;

        private CheckBox chkControlUbicacion;
        private CheckBox chkSolicitarPermisos;
        private CheckBox chkCierreSesion;
        private Button btnGuardar;
        private Button btnCancelar;

        public bool CierreSesionHabilitado { get; private set; }

        public AppConfigForm(PersonRepository repo)
        {
            _repo = repo ?? throw new ArgumentNullException(nameof(repo));

            // Must run before the boxes are read or set, because they are created here.
            InitializeComponent();

            var config = _repo.FetchAppConfig() ?? new AppConfig();
            chkControlUbicacion.Checked = config.ControlUbicacion;
            chkSolicitarPermisos.Checked = config.SolicitarPermisos;
            chkCierreSesion.Checked = config.CierreSesion;
            CierreSesionHabilitado = config.CierreSesion;

            btnGuardar.Click += (s, e) => Guardar();
        }

        private void Guardar()
        {
            var config = new AppConfig
            {
                ControlUbicacion = chkControlUbicacion.Checked,
                SolicitarPermisos = chkSolicitarPermisos.Checked,
                CierreSesion = chkCierreSesion.Checked
            };
            // A failed save leaves the dialog open and the property unchanged.
            if (!_repo.SaveAppConfig(config)) return;

            CierreSesionHabilitado = config.CierreSesion;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            chkControlUbicacion = new CheckBox();
            chkSolicitarPermisos = new CheckBox();
            chkCierreSesion = new CheckBox();
            btnGuardar = new Button();
            btnCancelar = new Button();
            SuspendLayout();
            // 
            // chkControlUbicacion
            // 
            chkControlUbicacion.AutoSize = true;
            chkControlUbicacion.Location = new Point(16, 16);
            chkControlUbicacion.Name = "chkControlUbicacion";
            chkControlUbicacion.TabIndex = 0;
            chkControlUbicacion.Text = "Control de ubicación";
            // 
            // chkSolicitarPermisos
            // 
            chkSolicitarPermisos.AutoSize = true;
            chkSolicitarPermisos.Location = new Point(16, 44);
            chkSolicitarPermisos.Name = "chkSolicitarPermisos";
            chkSolicitarPermisos.TabIndex = 1;
            chkSolicitarPermisos.Text = "Solicitar permisos";
            // 
            // chkCierreSesion
            // 
            chkCierreSesion.AutoSize = true;
            chkCierreSesion.Location = new Point(16, 72);
            chkCierreSesion.Name = "chkCierreSesion";
            chkCierreSesion.TabIndex = 2;
            chkCierreSesion.Text = "Cierre de sesión";
            // 
            // btnGuardar
            // 
            btnGuardar.Location = new Point(56, 110);
            btnGuardar.Name = "btnGuardar";
            btnGuardar.Size = new Size(90, 25);
            btnGuardar.TabIndex = 3;
            btnGuardar.Text = "Guardar";
            // 
            // btnCancelar
            // 
            btnCancelar.DialogResult = DialogResult.Cancel;
            btnCancelar.Location = new Point(154, 110);
            btnCancelar.Name = "btnCancelar";
            btnCancelar.Size = new Size(90, 25);
            btnCancelar.TabIndex = 4;
            btnCancelar.Text = "Cancelar";
            // 
            // AppConfigForm
            // 
            AcceptButton = btnGuardar;
            CancelButton = btnCancelar;
            ClientSize = new Size(260, 150);
            Controls.Add(chkControlUbicacion);
            Controls.Add(chkSolicitarPermisos);
            Controls.Add(chkCierreSesion);
            Controls.Add(btnGuardar);
            Controls.Add(btnCancelar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AppConfigForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Configuraciones";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
