// Stand-in for the plug-in runtime's WebClient: relative addresses are taken from where the app
// came from, the request goes through WebRequest.Create (so the creator that the page registers
// is the one used), and the answer is raised on the UI thread.
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace System.Net
{
    public delegate void OpenReadCompletedEventHandler(object sender, OpenReadCompletedEventArgs e);

    public class OpenReadCompletedEventArgs : EventArgs
    {
        internal OpenReadCompletedEventArgs(Stream result, Exception error)
        {
            Result = result;
            Error = error;
        }

        public Stream Result { get; }

        public Exception Error { get; }
    }

    public class WebClient
    {
        public bool IsBusy { get; private set; }

        public event OpenReadCompletedEventHandler OpenReadCompleted;

        /// <summary>
        /// Reads the address on a worker thread; IsBusy stays true until OpenReadCompleted is raised
        /// on the UI thread with the body or with the failure (an HTTP error status included).
        /// </summary>
        public void OpenReadAsync(Uri address)
        {
            Dispatcher dispatcher = Dispatcher.Current;
            Uri uri = address.IsAbsoluteUri ? address : new Uri(Application.Current.Host.Source, address);
            IsBusy = true;
            Task.Run(() =>
            {
                MemoryStream result = null;
                Exception error = null;
                try
                {
                    using (WebResponse response = WebRequest.Create(uri).GetResponse())
                    {
                        result = new MemoryStream();
                        response.GetResponseStream().CopyTo(result);
                        result.Position = 0;
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
                dispatcher.BeginInvoke(() =>
                {
                    IsBusy = false;
                    OpenReadCompleted?.Invoke(this, new OpenReadCompletedEventArgs(result, error));
                });
            });
        }
    }
}

namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
        public static IWebRequestCreate ClientHttp { get; } = new ClientHttpCreator();

        // Makes the default HTTP request; CreateHttp looks up the scheme alone, not the prefixes
        // registered for whole addresses, so it does not come back here.
        class ClientHttpCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateHttp(uri);
            }
        }
    }
}
