// Stand-in for Microsoft's WebView2 (Edge) browser control, which cannot run on this machine.
// Only the members Form1 calls. No browser and no script: NavigateToString shows the page's
// HTML as read-only text, and PostWebMessageFromPage does what the page's
// window.chrome.webview.postMessage(value) would do, such as a click on a mark's marker.
namespace Microsoft.Web.WebView2.WinForms
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : Control
    {
        private readonly TextBox _page = new TextBox
        {
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Both,
            WordWrap = false,
            Dock = DockStyle.Fill
        };

        public WebView2()
        {
            Controls.Add(_page);
        }

        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        public Task EnsureCoreWebView2Async()
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2(_page);
                CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs(true, null));
            }
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    using System;
    using System.Windows.Forms;

    public class CoreWebView2
    {
        private readonly TextBox _page;

        internal CoreWebView2(TextBox page)
        {
            _page = page;
        }

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        public void NavigateToString(string htmlContent)
        {
            _page.Text = htmlContent.Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        /// <summary>What the page's window.chrome.webview.postMessage(json) does.</summary>
        public void PostWebMessageFromPage(string json)
        {
            WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(json));
        }
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        internal CoreWebView2WebMessageReceivedEventArgs(string json)
        {
            WebMessageAsJson = json;
        }

        public string WebMessageAsJson { get; }
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2InitializationCompletedEventArgs(bool isSuccess, Exception initializationException)
        {
            IsSuccess = isSuccess;
            InitializationException = initializationException;
        }

        public bool IsSuccess { get; }

        public Exception InitializationException { get; }
    }
}
