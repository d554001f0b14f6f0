using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SwitchRME
{
    /// <summary>
    /// The list of double links, their commands and their traffic. The window starts locked: hidden
    /// behind the notification area icon until AuthenticationForm shows it.
    /// </summary>
    public partial class MainForm : Form
    {
        private FormWindowState lastWindowState = FormWindowState.Normal;

        #region Constructor
        public MainForm()
        {
            InitializeComponent();
            // The stopped and running icons that DLListViewItem sets by key.
            foreach (string key in new string[] { "dlwasstopp.png", "dlisrunning.png" })
            {
                dlImageList.Images.Add(key, Image.FromStream(GetType().Assembly.GetManifestResourceStream("SwitchRME." + key)));
            }
            notifyIcon.Icon = SystemIcons.Application;
        }
        #endregion

        #region Private methods
        private DLListViewItem SelectedDL
        {
            get
            {
                return (dlListView.SelectedItems.Count == 0) ? null : (DLListViewItem)dlListView.SelectedItems[0];
            }
        }

        /// <summary>
        /// Lists the link, which starts itself when its startMode is 1, and shows its traffic.
        /// </summary>
        private void AddDL(Double doubleLink)
        {
            // Link threads raise the event while holding the link's lock, and Double.RaiseEvent
            // would Invoke a handler whose target is a control synchronously, which deadlocks with
            // Stop on this thread. So the handler's target is a closure, and it appends with
            // BeginInvoke.
            ListBox trafficListBox = this.trafficListBox;
            doubleLink.DataTxRxEventHandler += (sender, e) =>
            {
                string line = String.Format("{0}  {1}  {2}  {3}", ((Double)sender).label, e._src, e._txrx,
                    BitConverter.ToString(e._data).Replace('-', ' '));
                trafficListBox.BeginInvoke((MethodInvoker)delegate
                {
                    trafficListBox.TopIndex = trafficListBox.Items.Add(line);
                });
            };
            dlListView.Items.Add(new DLListViewItem(doubleLink));
        }

        /// <summary>
        /// Writes every listed link; start and stop change startMode, which decides what starts by
        /// itself next time.
        /// </summary>
        private void SaveConfig()
        {
            ConfigLoader.WriteConfig(dlListView.Items.Cast<DLListViewItem>().Select(item => item.Dl).ToArray());
        }

        private void ShowAuthentication()
        {
            if (AuthenticationForm.IsShown) return;
            AuthenticationForm authenticationForm = new AuthenticationForm(AuthenticationForm.EnterPassMode.authenticate);
            // On the right password the form shows its owner.
            authenticationForm.Owner = this;
            authenticationForm.Show();
        }
        #endregion

        #region Control events handlers
        private void MainForm_Load(object sender, EventArgs e)
        {
            foreach (Double doubleLink in ConfigLoader.ReadConfig())
            {
                AddDL(doubleLink);
            }
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            Hide();
            ShowAuthentication();
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Only the step into Minimized hides the window: AuthenticationForm shows it while it
            // is still minimised, which raises Resize once more before it is restored.
            bool minimising = WindowState == FormWindowState.Minimized && lastWindowState != FormWindowState.Minimized;
            lastWindowState = WindowState;
            if (minimising) Hide();
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // config.xml is not written here: Stop would clear startMode.
            foreach (DLListViewItem item in dlListView.Items)
            {
                item.Dl.Dispose();
            }
            notifyIcon.Dispose();
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ShowAuthentication();
        }

        private void createToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CreateDLForm createDLForm = new CreateDLForm(null))
            {
                createDLForm.OnApply += createDLForm_OnApply;
                createDLForm.ShowDialog(this);
            }
        }

        private void createDLForm_OnApply(object sender, ObjectEventArgs e)
        {
            AddDL((Double)e.Obj);
            SaveConfig();
        }

        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DLListViewItem item = SelectedDL;
            if (item == null) return;
            // EthernetLink refuses a new configuration while it is initialised.
            item.StopDL();
            using (CreateDLForm createDLForm = new CreateDLForm(item.Dl))
            {
                createDLForm.ShowDialog(this);
            }
            SaveConfig();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DLListViewItem item = SelectedDL;
            if (item == null) return;
            item.StopDL();
            item.Dl.Dispose();
            dlListView.Items.Remove(item);
            SaveConfig();
        }

        private void startToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DLListViewItem item = SelectedDL;
            if (item == null) return;
            item.StartDL();
            SaveConfig();
        }

        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DLListViewItem item = SelectedDL;
            if (item == null) return;
            item.StopDL();
            SaveConfig();
        }

        private void changePassToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (AuthenticationForm authenticationForm = new AuthenticationForm(AuthenticationForm.EnterPassMode.changePass))
            {
                authenticationForm.ShowDialog(this);
                // Empty text keeps the old password.
                if (authenticationForm.GetPassStr.Length != 0)
                {
                    AppModel.Instance.passHash = AuthenticationForm.ToMD5Str(authenticationForm.GetPassStr);
                    SaveConfig();
                }
            }
        }

        private void dlListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (e.Label == null) return;
            // The item would take the new label only after this handler, so it is set here for the
            // save. Mono's editor keeps the Enter that ends the edit, hence the Trim.
            e.CancelEdit = true;
            dlListView.Items[e.Item].Text = e.Label.Trim();
            SaveConfig();
        }
        #endregion
    }
}
