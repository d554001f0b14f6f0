/*
 * Drives MainForm the way a user would, through private menu items and handlers reached by
 * reflection, with modal dialogs handled from a timer by Ui.WithDialog. What was saved is checked
 * by reading config.xml back through ConfigLoader rather than through the form. The tests cover
 * unlocking and changing the password, creating and starting a link, and loading a link saved as
 * running and relaying ATSWP traffic through it. They also cover editing, renaming and deleting a
 * link.
 */
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using SwitchRME.Link;
using Xunit;

namespace SwitchRME.Tests
{
    public class MainFormTests : WorkDirTest
    {
        private static AuthenticationForm ShownAuthentication()
        {
            // The authentication form is opened from the Shown handler, so it exists only after
            // messages have been pumped.
            Ui.WaitFor(() => AuthenticationForm.IsShown);
            return Application.OpenForms.OfType<AuthenticationForm>().Single();
        }

        [Fact]
        public void Unlock_TakesAdminUntilAPasswordIsChanged_ThenOnlyTheNewOne()
        {
            MainForm form = new MainForm();
            form.Show();
            AuthenticationForm authentication = ShownAuthentication();
            // The Shown handler has hidden the window, and the authentication form is owned by it
            // so that the right password can show it.
            Assert.False(form.Visible);
            Assert.Same(form, authentication.Owner);
            // A wrong password leaves the window hidden.
            Ui.Type(authentication, "wrong");
            Assert.False(form.Visible);
            Ui.Type(authentication, "admin");
            Ui.WaitFor(() => form.Visible);

            // Closing with nothing typed keeps the old, empty hash.
            Ui.WithDialog<AuthenticationForm>(() => Ui.Click(form, "changePassToolStripMenuItem"), dialog => dialog.Close());
            Assert.Equal("", AppModel.Instance.passHash);
            Ui.WithDialog<AuthenticationForm>(() => Ui.Click(form, "changePassToolStripMenuItem"), dialog =>
            {
                Ui.Type(dialog, "secret");
                dialog.Close();
            });
            // The stored value is the MD5 string of the new password, and it is saved straight
            // away.
            Assert.Equal(AuthenticationForm.ToMD5Str("secret"), AppModel.Instance.passHash);
            AppModel.Instance.passHash = "";
            // passHash was cleared in memory, and ReadConfig sets it again from config.xml, which
            // shows the hash was written there.
            ConfigLoader.ReadConfig();
            Assert.Equal(AuthenticationForm.ToMD5Str("secret"), AppModel.Instance.passHash);

            form.Hide();
            // The tray icon cannot be double-clicked from code, so its handler is called directly.
            Ui.Call(form, "notifyIcon_DoubleClick", null, System.EventArgs.Empty);
            authentication = ShownAuthentication();
            Ui.Type(authentication, "admin");
            // After the change, admin no longer unlocks.
            Assert.False(form.Visible);
            Ui.Type(authentication, "secret");
            Ui.WaitFor(() => form.Visible);
        }

        [Fact]
        public void Create_AddsTheAppliedLinkAndSavesIt_StartSavesStartMode()
        {
            int softPort = Net.FreePort(), basicPort = Net.FreePort(), reservePort = Net.FreePort();
            // The form starts in this test's new directory, so the list starts empty.
            MainForm form = Ui.ShowUnlocked();
            Ui.WithDialog<CreateDLForm>(() => Ui.Click(form, "createToolStripMenuItem"), dialog =>
            {
                // An empty or too large port is refused with a message, and the dialog stays.
                TextBox softPortTextBox = Ui.Get<TextBox>(dialog, "softPortTextBox");
                softPortTextBox.Text = "";
                // Apply shows a message, and the dialog stays open.
                Assert.True(Ui.ApplyShowsMessage(dialog));
                softPortTextBox.Text = softPort.ToString();
                Ui.Get<ComboBox>(dialog, "basicLinkTypeComboBox").Text = "EthernetLink";
                TextBox basicPortTextBox = Ui.Get<TextBox>(Ui.Get<EthernetCfg>(dialog, "basicEthCfg"), "portTextBox");
                // 99999 is above 65535, the largest TCP port.
                basicPortTextBox.Text = "99999";
                Assert.True(Ui.ApplyShowsMessage(dialog));
                Assert.True(dialog.Visible);
                basicPortTextBox.Text = basicPort.ToString();
                Ui.Get<TextBox>(Ui.Get<EthernetCfg>(dialog, "reserveEthCfg"), "portTextBox").Text = reservePort.ToString();
                // With valid input, apply raises OnApply, which makes MainForm list and save the
                // link, and the dialog closes so that ShowDialog returns.
                Ui.Get<Button>(dialog, "_applyButton").PerformClick();
            });

            ListView list = Ui.Get<ListView>(form, "dlListView");
            DLListViewItem item = Assert.IsType<DLListViewItem>(list.Items.Cast<ListViewItem>().Single());
            Double saved = ConfigLoader.ReadConfig().Single();
            // A new link gets this default label and is saved as stopped, with startMode 0.
            Assert.Equal("New Double Link", saved.label);
            Assert.Equal(softPort, ((EthernetLink)saved.SoftLink).EthCfg.tcpipConfig.port);
            Assert.Equal(basicPort, ((EthernetLink)saved.ModemBLink).EthCfg.tcpipConfig.port);
            Assert.Equal(reservePort, ((EthernetLink)saved.ModemRLink).EthCfg.tcpipConfig.port);
            Assert.Equal(0, saved.startMode);

            item.Selected = true;
            Ui.Click(form, "startToolStripMenuItem");
            // Start changes the icon and saves startMode 1.
            Assert.Equal("dlisrunning.png", item.ImageKey);
            Assert.Equal(1, ConfigLoader.ReadConfig().Single().startMode);
            // The TcpClient constructor throws if nothing listens, so this shows the started link
            // accepts software.
            using (Net.Connect(softPort)) { }
        }

        [Fact]
        public void Load_StartsSavedRunningLink_RelaysAtswpAndShowsTraffic_StopSaves()
        {
            int softPort = Net.FreePort(), basicPort = Net.FreePort(), reservePort = Net.FreePort();
            Double doubleLink = new Double();
            doubleLink.label = "Line 1";
            // startMode 1 makes the link start itself when MainForm_Load lists it.
            doubleLink.startMode = 1;
            doubleLink.SoftLink = new EthernetLink(Net.Eth("Server", softPort));
            // The basic modem uses ATSWP, with ATSSERV as this side's id and CLIENT_1 as the
            // modem's.
            doubleLink.ModemBLink = new EthernetLink(Net.Eth("Server", basicPort, true, "ATSSERV", "CLIENT_1"));
            doubleLink.ModemRLink = new EthernetLink(Net.Eth("Server", reservePort));
            ConfigLoader.WriteConfig(new[] { doubleLink });

            MainForm form = Ui.ShowUnlocked();
            DLListViewItem item = (DLListViewItem)Ui.Get<ListView>(form, "dlListView").Items[0];
            // The link is running before any menu click, straight from the load.
            Assert.Equal("dlisrunning.png", item.ImageKey);

            using (TcpClient modem = Net.Connect(basicPort))
            {
                // The modem names itself, and the switch answers with its own id, 20 bytes each.
                Net.Write(modem, Encoding.ASCII.GetBytes("CLIENT_1".PadRight(20, '\0')));
                Assert.Equal("ATSSERV".PadRight(20, '\0'), Encoding.ASCII.GetString(Net.Read(modem, 20)));
                // The modem counts as connected only after the name exchange.
                Ui.WaitFor(() => item.Dl.ModemBLink.IsConnected);
                using (TcpClient software = Net.Connect(softPort))
                {
                    // These two bytes reach the modem inside a 10-byte frame.
                    Net.Write(software, new byte[] { 0x01, 0xC0 });
                    // Empty frames from the switch may come first; the data frame follows.
                    byte[] frame = Net.Read(modem, 7);
                    while (frame[3] == 0) frame = Net.Read(modem, 7);
                    frame = frame.Concat(Net.Read(modem, 3)).ToArray();
                    Assert.Equal(new byte[] { 0xC0, 0x00, 0x00, 0x02, 0x00, 0x0A, 0x01, 0xC3, 0xE0, 0xC1 }, frame);

                    byte[] reply = ATSWP.PackToATSWP_00(Encoding.ASCII.GetBytes("pong"));
                    // The reply is split after 3 bytes with a pause, so the switch must join a
                    // frame that comes in over two reads.
                    Net.Write(modem, reply.Take(3).ToArray());
                    System.Threading.Thread.Sleep(200);
                    Net.Write(modem, reply.Skip(3).ToArray());
                    Assert.Equal("pong", Encoding.ASCII.GetString(Net.Read(software, 4)));

                    // The ID query naming this modem is answered with selfId, even while another
                    // peer has sent only part of its name.
                    TcpClient stray = Net.Connect(basicPort);
                    Net.Write(stray, Encoding.ASCII.GetBytes("CLIE"));
                    System.Threading.Thread.Sleep(300);
                    // An ID query naming CLIENT_1, built here by hand.
                    Net.Write(modem, new byte[] { 0xC0, 0xC6, 0x00, 0x0F, 0x00 }.Concat(Encoding.ASCII.GetBytes("CLIENT_1\n")).Concat(new byte[] { 0xC1 }).ToArray());
                    byte[] idReply = ATSWP.PackToATSWP_C6A("ATSSERV");
                    // The answer must match PackToATSWP_C6A of selfId byte for byte.
                    Assert.Equal(idReply, Net.Read(modem, idReply.Length));
                    stray.Close();
                }
            }

            ListBox traffic = Ui.Get<ListBox>(form, "trafficListBox");
            // Traffic lines hold the label, source, direction and hex bytes and are added by
            // BeginInvoke, so they are waited for; the Software Tx line holds the bytes of pong.
            Ui.WaitFor(() => traffic.Items.Cast<string>().Any(line => line.StartsWith("Line 1  Software  Tx  70 6F 6E 67")));
            Assert.Contains("Line 1  Software  Rx  01 C0", traffic.Items.Cast<string>());
            // The Basic Tx line holds the same 10-byte frame the modem received.
            Assert.Contains("Line 1  Basic  Tx  C0 00 00 02 00 0A 01 C3 E0 C1", traffic.Items.Cast<string>());

            item.Selected = true;
            Ui.Click(form, "stopToolStripMenuItem");
            // Stop changes the icon back and saves startMode 0, so the link stays stopped on the
            // next load.
            Assert.Equal("dlwasstopp.png", item.ImageKey);
            Assert.Equal(0, ConfigLoader.ReadConfig().Single().startMode);
        }

        [Fact]
        public void EditRenameDelete_ChangeTheSameLinkAndSave()
        {
            int softPort = Net.FreePort(), newSoftPort = Net.FreePort();
            Double doubleLink = new Double();
            doubleLink.label = "Line 1";
            doubleLink.SoftLink = new EthernetLink(Net.Eth("Server", softPort));
            // A basic Client link with ATSWP and modem id M1, so the test can check that these
            // values appear in the dialog.
            doubleLink.ModemBLink = new EthernetLink(Net.Eth("Client", Net.FreePort(), true, "ATSSERV", "M1"));
            doubleLink.ModemRLink = new EthernetLink(Net.Eth("Server", Net.FreePort()));
            ConfigLoader.WriteConfig(new[] { doubleLink });

            MainForm form = Ui.ShowUnlocked();
            ListView list = Ui.Get<ListView>(form, "dlListView");
            DLListViewItem item = (DLListViewItem)list.Items[0];
            // Kept to show that editing changes this same object instead of replacing it.
            Double loaded = item.Dl;
            item.Selected = true;
            // Edit stops the selected link before opening the dialog filled in from it.
            Ui.WithDialog<CreateDLForm>(() => Ui.Click(form, "editToolStripMenuItem"), dialog =>
            {
                TextBox softPortTextBox = Ui.Get<TextBox>(dialog, "softPortTextBox");
                Assert.Equal(softPort.ToString(), softPortTextBox.Text);
                Assert.Equal("EthernetLink", Ui.Get<ComboBox>(dialog, "basicLinkTypeComboBox").Text);
                Assert.Equal("M1", Ui.Get<TextBox>(Ui.Get<EthernetCfg>(dialog, "basicEthCfg"), "modemIdTextBox").Text);
                softPortTextBox.Text = "";
                // An emptied port is refused here too.
                Assert.True(Ui.ApplyShowsMessage(dialog));
                softPortTextBox.Text = newSoftPort.ToString();
                Ui.Get<Button>(dialog, "_applyButton").PerformClick();
            });
            Assert.Same(loaded, item.Dl);
            // The new soft port is what gets saved.
            Assert.Equal(newSoftPort, ((EthernetLink)ConfigLoader.ReadConfig().Single().SoftLink).EthCfg.tcpipConfig.port);

            // Mono's label editor hands over the Enter that ends the edit.
            Ui.Call(form, "dlListView_AfterLabelEdit", list, new LabelEditEventArgs(0, "Line 2\n"));
            // The handler has trimmed the newline before saving.
            Assert.Equal("Line 2", ConfigLoader.ReadConfig().Single().label);

            item.Selected = true;
            // Delete stops and disposes the link, removes it from the list and saves the now empty
            // list.
            Ui.Click(form, "deleteToolStripMenuItem");
            Assert.Empty(list.Items);
            Assert.Empty(ConfigLoader.ReadConfig());
        }
    }
}
