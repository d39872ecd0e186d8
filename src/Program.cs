using System;
using System.Windows.Forms;
using System.Windows.Threading;
using GPSLoggerVideoLink3.Window;

namespace GPSLoggerVideoLink3
{
    /// <summary>
    /// The start: runs the main window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            startDispatcherPump();
            Application.Run(new MainWindow());
        }

        /// <summary>
        /// The WinForms loop does not run the WPF dispatcher under Mono, so the DispatcherTimer
        /// of the graph window would never tick: a WinForms timer lets the dispatcher work off
        /// its queue every few milliseconds.
        /// </summary>
        public static void startDispatcherPump()
        {
            Timer pump = new Timer();
            pump.Interval = 10;
            pump.Tick += new EventHandler(pump_Tick);
            pump.Start();
        }

        /// <summary>
        /// Runs what is due on this thread's dispatcher, then returns.
        /// </summary>
        private static void pump_Tick(object sender, EventArgs e)
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(exitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        private static object exitFrame(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
