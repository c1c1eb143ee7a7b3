// Stand-in for the plug-in runtime's UI thread: one thread that runs queued work in order, and a
// timer that raises Tick on it.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        readonly Channel<Action> queue = Channel.CreateUnbounded<Action>();

        internal Dispatcher()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        // The UI thread of the app that the host runs now.
        internal static Dispatcher Current { get; set; }

        public void BeginInvoke(Action action)
        {
            queue.Writer.TryWrite(action);
        }

        // Ends the UI thread; work queued after this is dropped.
        internal void Stop()
        {
            queue.Writer.TryComplete();
        }

        // An exception from a handler is written to standard error and the loop goes on, as the
        // plug-in reports it and keeps the page up.
        void Run()
        {
            foreach (Action action in queue.Reader.ReadAllAsync().ToBlockingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }
    }

    public class DispatcherTimer
    {
        Timer timer;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            Dispatcher dispatcher = Dispatcher.Current;
            timer = new Timer(_ => dispatcher.BeginInvoke(() => Tick?.Invoke(this, EventArgs.Empty)), null, Interval, Interval);
        }
    }
}
