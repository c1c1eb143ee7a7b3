using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using Xunit;
using Xunit.Sdk;

namespace CumulusRealtime.Tests
{
    /// <summary>
    /// Serves the page's settings file and the station's realtime line from 127.0.0.1 at a free
    /// port, and starts the page there; null answers 404.
    /// </summary>
    sealed class Station : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        volatile bool closed;

        public string Settings;

        public string Line;

        // Whether the line is served once only, and then 404.
        public bool Once;

        // Requests for the realtime line, and those answered with one.
        public int Requests;

        public int Served;

        public Station(string settings, string line)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Uri source = new Uri("http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/");
            free.Stop();
            Settings = settings == null ? null : "<initialisation><realtimeURL>" + source + "realtime.txt</realtimeURL><interval>1</interval>" + settings + "</initialisation>";
            Line = line;
            listener.Prefixes.Add(source.ToString());
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            Plugin.Start(typeof(App).Assembly, source);
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    bool realtime = context.Request.Url.AbsolutePath == "/realtime.txt";
                    string body = realtime ? Line : Settings;
                    if (realtime)
                    {
                        if (Once)
                        {
                            Line = null;
                        }
                        Interlocked.Increment(ref Requests);
                        Served += body == null ? 0 : 1;
                    }
                    context.Response.StatusCode = body == null ? 404 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) when (closed)
            {
                // Closed by Dispose.
            }
        }

        /// <summary>A realtime line of 48 fields, "0" but where given, in the page's indices.</summary>
        public static string Fields(params (int index, string value)[] given)
        {
            string[] fields = Enumerable.Repeat("0", 48).ToArray();
            foreach ((int index, string value) in given)
            {
                fields[index] = value;
            }
            return string.Join(" ", fields);
        }

        /// <summary>Waits until the screen shows every line given, and returns the screen's lines.</summary>
        public static string[] WaitFor(params string[] lines)
        {
            string[] screen = null;
            for (Stopwatch clock = Stopwatch.StartNew(); clock.Elapsed < TimeSpan.FromSeconds(20); Thread.Sleep(100))
            {
                screen = Plugin.Render().Split('\n');
                if (lines.All(screen.Contains))
                {
                    return screen;
                }
            }
            throw new XunitException("Not shown: " + string.Join(", ", lines.Except(screen)) + "\nScreen:\n" + string.Join("\n", screen));
        }

        /// <summary>Waits until the page has asked for the realtime line this many times more.</summary>
        public void WaitForRequests(int more)
        {
            int requests = Requests;
            Assert.True(SpinWait.SpinUntil(() => Requests >= requests + more, TimeSpan.FromSeconds(20)));
        }

        public void Dispose()
        {
            closed = true;
            listener.Close();
        }
    }
}
