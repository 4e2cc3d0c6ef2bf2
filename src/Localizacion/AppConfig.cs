/*
 * Three per-company settings flags stored as bit columns in APP_CONFIG.
 */
namespace Localizacion
{
    public class AppConfig
    {
        public bool ControlUbicacion { get; set; }

        public bool SolicitarPermisos { get; set; }

        public bool CierreSesion { get; set; }
    }
}
