/*
 * Implements the message service with modal Windows Forms message boxes. There is one method per
 * severity, and each shows a single OK button, differing only in the icon.
 */
namespace Localizzacion
{
    using System.Windows.Forms;

    public class WinFormsMessageService : IMessageService
    {
        public void ShowInfo(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public void ShowWarning(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        public void ShowError(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
