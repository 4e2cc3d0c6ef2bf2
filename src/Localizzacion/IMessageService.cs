namespace Localizzacion
{
    /// <summary>
    /// Tells the user something. Form1 speaks through it so that a test can record what it says.
    /// </summary>
    public interface IMessageService
    {
        void ShowInfo(string message, string caption);
        void ShowWarning(string message, string caption);
        void ShowError(string message, string caption);
    }
}
