/*
 * Builds CreateDLForm and its settings controls without showing them, and drives their private
 * controls by reflection. It checks that the link type combo box swaps the settings control for
 * each link and that the dialog's DoubleLink is built from what was entered. It also checks that
 * serial settings survive a ConfigLoader write and read and reappear in a reopened dialog, and how
 * the IP address control turns its four fields into a host.
 */
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using IPAddressControlLib;
using SwitchRME.Link;
using Xunit;

namespace SwitchRME.Tests
{
    public class LinkDialogTests : WorkDirTest
    {
        /// <summary>
        /// Column 0, row 1 of a table is where the settings control for the chosen link type sits.
        /// </summary>
        private static Control Row1(CreateDLForm dialog, string panel)
        {
            return Ui.Get<TableLayoutPanel>(dialog, panel).GetControlFromPosition(0, 1);
        }

        [Fact]
        public void NewDialog_PlacesTheChosenLinkTypesSettings_AndBuildsAllThreeLinks()
        {
            using (CreateDLForm dialog = new CreateDLForm(null))
            {
                Assert.IsType<SerialCfg>(Row1(dialog, "basicTableLayoutPanel"));
                Assert.IsType<EthernetCfg>(Row1(dialog, "reserveTableLayoutPanel"));

                ComboBox basicType = Ui.Get<ComboBox>(dialog, "basicLinkTypeComboBox");
                // Index 1 selects the Ethernet settings and index 0 the serial ones, as the
                // asserts show.
                basicType.SelectedIndex = 1;
                Assert.IsType<EthernetCfg>(Row1(dialog, "basicTableLayoutPanel"));
                basicType.SelectedIndex = 0;
                Assert.IsType<SerialCfg>(Row1(dialog, "basicTableLayoutPanel"));

                // DoubleLink is read from the dialog's current controls, so the basic link is
                // serial again after the switch back.
                Double doubleLink = dialog.DoubleLink;
                Assert.Equal("Server", ((EthernetLink)doubleLink.SoftLink).EthCfg.socketRole);
                Assert.IsType<SerialLink>(doubleLink.ModemBLink);
                Assert.IsType<EthernetLink>(doubleLink.ModemRLink);
            }
        }

        [Fact]
        public void SerialCfg_EnteredValuesMakeTheSerialLink_AreSavedAndShownAgain()
        {
            Double doubleLink;
            using (CreateDLForm dialog = new CreateDLForm(null))
            {
                SerialCfg serialCfg = Ui.Get<SerialCfg>(dialog, "basicStfCfg");
                Ui.Get<TextBox>(serialCfg, "portNameTextBox").Text = "/dev/ttyS3";
                Ui.Get<ComboBox>(serialCfg, "baudRateComboBox").Text = "19200";
                Ui.Get<ComboBox>(serialCfg, "dataBitsComboBox").Text = "7";
                Ui.Get<ComboBox>(serialCfg, "parityComboBox").Text = "Even";
                Ui.Get<ComboBox>(serialCfg, "stopBitsComboBox").Text = "Two";
                Ui.Get<ComboBox>(serialCfg, "handshakeComboBox").Text = "RequestToSend";
                Ui.Get<TextBox>(serialCfg, "phoneTextBox").Text = "5551234";
                Ui.Get<ComboBox>(serialCfg, "dialingComboBox").Text = "Pulse";
                Ui.Get<NumericUpDown>(serialCfg, "noDataTimeoutNumericUpDown").Value = 30000;
                // Taken inside the using block, while the dialog and its controls still exist.
                doubleLink = dialog.DoubleLink;
            }
            ConfigLoader.WriteConfig(new[] { doubleLink });
            Double saved = ConfigLoader.ReadConfig().Single();

            STFConfig config = ((SerialLink)saved.ModemBLink).StfCfg;
            Assert.Equal("/dev/ttyS3", config.serialConfig.port);
            Assert.Equal(19200, config.serialConfig.baudrate);
            Assert.Equal(7, config.serialConfig.dataBits);
            // Parity, stop bits and handshake are stored as the byte values of their enums, and
            // Pulse dialing as the character P.
            Assert.Equal((byte)Parity.Even, config.serialConfig.parity);
            Assert.Equal((byte)StopBits.Two, config.serialConfig.stopBits);
            Assert.Equal((byte)Handshake.RequestToSend, config.serialConfig.handshake);
            Assert.Equal("5551234", config.phoneNumber);
            Assert.Equal('P', config.tonalPulse);
            Assert.Equal(30000, config.noDataTimeout);

            using (CreateDLForm dialog = new CreateDLForm(saved))
            {
                SerialCfg serialCfg = Assert.IsType<SerialCfg>(Row1(dialog, "basicTableLayoutPanel"));
                Assert.Equal("Even", Ui.Get<ComboBox>(serialCfg, "parityComboBox").Text);
                Assert.Equal("Pulse", Ui.Get<ComboBox>(serialCfg, "dialingComboBox").Text);
                // The panel edits the loaded link object itself, not a copy.
                Assert.Same(saved.ModemBLink, serialCfg.CfgLink);
                // Opening the dialog leaves StfCfg equal to what was read before it.
                Assert.Equal(config, ((SerialLink)saved.ModemBLink).StfCfg);
            }
        }

        [Fact]
        public void IPAddressControl_FieldsMakeTheHost_ClampTo255_AndShowALoadedHost()
        {
            using (EthernetCfg ethernetCfg = new EthernetCfg())
            {
                IPAddressControl ipAddress = Ui.Get<IPAddressControl>(ethernetCfg, "ipAddressControl");
                Assert.Equal("127.0.0.1", ipAddress.Text);
                int changes = 0;
                ipAddress.TextChanged += (s, e) => changes++;
                FieldControl[] fields = ipAddress.Controls.OfType<FieldControl>().ToArray();
                fields[0].Text = "10";
                fields[1].Text = "300";
                fields[3].Text = "7";
                Assert.Equal("10.255.0.7", ipAddress.Text);
                // One TextChanged for each field edit, three in all.
                Assert.Equal(3, changes);
                // The host on the panel's link follows the control's text.
                Assert.Equal("10.255.0.7", ((EthernetLink)ethernetCfg.CfgLink).EthCfg.tcpipConfig.host);

                EthernetConfig config = Net.Eth("Client", 1000);
                config.tcpipConfig.host = "192.168.1.20";
                // Assigning CfgLink loads that link's host into the control.
                ethernetCfg.CfgLink = new EthernetLink(config);
                Assert.Equal("192.168.1.20", ipAddress.Text);
            }
        }
    }
}
