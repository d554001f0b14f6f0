/*
 * Shared test scaffolding: WorkDirTest gives each test a fresh temporary working directory, so
 * ConfigLoader reads and writes a config.xml of its own, and it closes every open form afterwards.
 * Ui reaches private fields and handlers by reflection. It also keeps the WinForms message loop
 * turning while a test waits, including while a modal dialog blocks the test thread. Net supplies
 * loopback ports, EthernetConfig values and blocking socket calls bounded by a 10 second limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SwitchRME.Link;
using Xunit;

// Two test classes building WinForms controls at once crash libgdiplus under Mono.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SwitchRME.Tests
{
    /// <summary>
    /// Each test runs in a new working directory, so config.xml starts absent, and with the
    /// default password.
    /// </summary>
    public abstract class WorkDirTest : IDisposable
    {
        /// <summary>
        /// Initialised before the constructor body runs, so it holds the directory the runner
        /// started in.
        /// </summary>
        private readonly string _oldDirectory = Environment.CurrentDirectory;

        protected WorkDirTest()
        {
            string dir = Path.Combine(Path.GetTempPath(), "SwitchRME.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            // AppModel is one shared instance, so a password changed by an earlier test would
            // otherwise carry over.
            AppModel.Instance.passHash = "";
        }

        public virtual void Dispose()
        {
            // Copied to an array first because closing a form removes it from OpenForms while the
            // loop runs.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Close();
                form.Dispose();
            }
            Environment.CurrentDirectory = _oldDirectory;
        }
    }

    internal static class Ui
    {
        public static T Get<T>(object owner, string name)
        {
            // Only fields that are not public and belong to an instance are searched; a wrong name
            // makes GetField return null and this line throw a NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void Call(object owner, string name, params object[] args)
        {
            // An exception thrown by the handler arrives wrapped in a TargetInvocationException.
            owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        public static void Click(Form form, string menuItem)
        {
            Get<ToolStripMenuItem>(form, menuItem).PerformClick();
        }

        /// <summary>
        /// Pumps messages until the condition holds, or fails after the timeout.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // DoEvents lets queued messages run on this thread, such as the BeginInvoke calls that
            // fill MainForm's traffic list.
            while (!condition() && watch.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The condition is tested once more, so one that turns true right at the deadline
            // still passes.
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// Calls open, which shows a modal T, and hands the dialog to act once it is visible.
        /// </summary>
        public static void WithDialog<T>(System.Action open, Action<T> act, Func<T, bool> which = null) where T : Form
        {
            Exception failure = null;
            // A WinForms timer ticks on this thread even inside the modal loop that ShowDialog
            // runs within open, which is how act runs while open has not yet returned.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 50;
                timer.Tick += (s, e) =>
                {
                    T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f)));
                    if (dialog == null) return;
                    // Stopped before act runs, so the same dialog is not handed over on a later
                    // tick.
                    timer.Stop();
                    try { act(dialog); }
                    catch (Exception ex) { failure = ex; dialog.Close(); }
                };
                timer.Start();
                open();
            }
            if (failure != null) throw new Exception("dialog step failed", failure);
        }

        public static void Type(AuthenticationForm form, string text)
        {
            Get<TextBox>(form, "passwordTextBox").Text = text;
            // Setting Text raises TextChanged at once; DoEvents then runs whatever messages that
            // queued.
            Application.DoEvents();
        }

        /// <summary>
        /// Shows the main window as Program does, and unlocks it with the default password.
        /// </summary>
        public static MainForm ShowUnlocked()
        {
            MainForm form = new MainForm();
            // Showing the form raises Shown, which hides it and opens AuthenticationForm.
            form.Show();
            WaitFor(() => AuthenticationForm.IsShown);
            Type(Application.OpenForms.OfType<AuthenticationForm>().Single(), "admin");
            // The form becomes visible only once the password is accepted.
            WaitFor(() => form.Visible);
            return form;
        }

        /// <summary>
        /// Clicks the dialog's apply button and tells whether it showed a message box.
        /// </summary>
        public static bool ApplyShowsMessage(CreateDLForm dialog)
        {
            bool shown = false;
            // With T as Form, the filter skips the main window and the link dialog, so the visible
            // form it finds is the message box.
            WithDialog<Form>(() => Get<Button>(dialog, "_applyButton").PerformClick(), box => { shown = true; box.Close(); },
                f => !(f is MainForm || f is CreateDLForm));
            return shown;
        }
    }

    internal static class Net
    {
        public static int FreePort()
        {
            // Port 0 lets the operating system choose a free port, which Stop releases again.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static EthernetConfig Eth(string role, int port, bool atswp = false, string selfId = "", string modemId = "")
        {
            EthernetConfig config = new EthernetConfig();
            config.tcpipConfig.host = "127.0.0.1";
            config.tcpipConfig.port = (ushort)port;
            config.socketRole = role;
            config.atswpEnable = atswp;
            config.selfId = selfId;
            config.modemId = modemId;
            return config;
        }

        public static TcpClient Connect(int port)
        {
            TcpClient client = new TcpClient("127.0.0.1", port);
            // A read blocks for at most 10 seconds and then throws instead of hanging the test.
            client.ReceiveTimeout = 10000;
            return client;
        }

        public static TcpClient Accept(TcpListener listener)
        {
            // Poll takes microseconds, so 10,000,000 is 10 seconds, after which the assert fails
            // rather than AcceptTcpClient blocking.
            Assert.True(listener.Server.Poll(10000000, SelectMode.SelectRead), "no connection came");
            TcpClient client = listener.AcceptTcpClient();
            client.ReceiveTimeout = 10000;
            return client;
        }

        public static void Write(TcpClient client, byte[] data)
        {
            client.GetStream().Write(data, 0, data.Length);
        }

        public static byte[] Read(TcpClient client, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                // A read may return fewer bytes than asked, so the loop goes on until count; a 0
                // means the peer closed.
                int n = client.GetStream().Read(buffer, read, count - read);
                Assert.True(n > 0, "closed early");
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// True once the peer has closed the connection.
        /// </summary>
        public static bool Closed(TcpClient client)
        {
            // A read of 0 bytes means an orderly close; if data comes first it is consumed and the
            // result is false.
            return client.GetStream().Read(new byte[256], 0, 256) == 0;
        }
    }
}
