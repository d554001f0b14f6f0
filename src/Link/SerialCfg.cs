/*
 * Edits the serial port and dialing settings of a SerialLink in a WinForms user control.
 * InitializeComponent lays out labelled inputs, and the constructor then fills in defaults.
 * Reading CfgLink parses the inputs into a fresh STFConfig and either wraps it in a new SerialLink
 * or stores it in the held link. Writing CfgLink keeps the link and copies its configuration into
 * the inputs. The held link field is the only state the getter and setter share, so the object a
 * read returns depends on the last assignment.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;

namespace SwitchRME.Link
{
    /// <summary>
    /// The serial modem specific link configuration control.
    /// </summary>
    public class SerialCfg : UserControl, IIntCfgControl
    {
        private IContainer components = null;
        private System.Windows.Forms.Label portNameLabel;
        private System.Windows.Forms.TextBox portNameTextBox;
        private System.Windows.Forms.Label baudRateLabel;
        /// <summary>
        /// Unlike the other combo boxes this one is editable, so any typed rate, not only the
        /// listed ones, reaches int.Parse in the getter.
        /// </summary>
        private System.Windows.Forms.ComboBox baudRateComboBox;
        private System.Windows.Forms.Label dataBitsLabel;
        private System.Windows.Forms.ComboBox dataBitsComboBox;
        private System.Windows.Forms.Label parityLabel;
        private System.Windows.Forms.ComboBox parityComboBox;
        private System.Windows.Forms.Label stopBitsLabel;
        private System.Windows.Forms.ComboBox stopBitsComboBox;
        private System.Windows.Forms.Label handshakeLabel;
        private System.Windows.Forms.ComboBox handshakeComboBox;
        private System.Windows.Forms.Label phoneLabel;
        private System.Windows.Forms.TextBox phoneTextBox;
        private System.Windows.Forms.Label dialingLabel;
        private System.Windows.Forms.ComboBox dialingComboBox;
        private System.Windows.Forms.Label noDataTimeoutLabel;
        /// <summary>
        /// Its range of -1 to int.MaxValue keeps the (int) cast in the getter from overflowing;
        /// Increment steps by 1000 ms.
        /// </summary>
        private System.Windows.Forms.NumericUpDown noDataTimeoutNumericUpDown;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reference to the current link.
        /// </summary>
        protected SerialLink link;

        /// <summary>
        /// Rows sit 29 pixels apart, starting at 10. The parity, stop bits and handshake lists are
        /// filled from Enum.GetNames, which the index mapping in CfgLink depends on.
        /// </summary>
        private void InitializeComponent()
        {
            this.portNameLabel = new System.Windows.Forms.Label();
            this.portNameTextBox = new System.Windows.Forms.TextBox();
            this.baudRateLabel = new System.Windows.Forms.Label();
            this.baudRateComboBox = new System.Windows.Forms.ComboBox();
            this.dataBitsLabel = new System.Windows.Forms.Label();
            this.dataBitsComboBox = new System.Windows.Forms.ComboBox();
            this.parityLabel = new System.Windows.Forms.Label();
            this.parityComboBox = new System.Windows.Forms.ComboBox();
            this.stopBitsLabel = new System.Windows.Forms.Label();
            this.stopBitsComboBox = new System.Windows.Forms.ComboBox();
            this.handshakeLabel = new System.Windows.Forms.Label();
            this.handshakeComboBox = new System.Windows.Forms.ComboBox();
            this.phoneLabel = new System.Windows.Forms.Label();
            this.phoneTextBox = new System.Windows.Forms.TextBox();
            this.dialingLabel = new System.Windows.Forms.Label();
            this.dialingComboBox = new System.Windows.Forms.ComboBox();
            this.noDataTimeoutLabel = new System.Windows.Forms.Label();
            this.noDataTimeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.noDataTimeoutNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // portNameLabel
            // 
            this.portNameLabel.AutoSize = true;
            this.portNameLabel.Location = new System.Drawing.Point(14, 10);
            this.portNameLabel.Name = "portNameLabel";
            this.portNameLabel.Text = "Port";
            // 
            // portNameTextBox
            // 
            this.portNameTextBox.Location = new System.Drawing.Point(110, 6);
            this.portNameTextBox.Name = "portNameTextBox";
            this.portNameTextBox.Size = new System.Drawing.Size(126, 22);
            this.portNameTextBox.TabIndex = 1;
            // 
            // baudRateLabel
            // 
            this.baudRateLabel.AutoSize = true;
            this.baudRateLabel.Location = new System.Drawing.Point(14, 39);
            this.baudRateLabel.Name = "baudRateLabel";
            this.baudRateLabel.Text = "Baud rate";
            // 
            // baudRateComboBox
            // 
            this.baudRateComboBox.FormattingEnabled = true;
            this.baudRateComboBox.Items.AddRange(new object[] {
            "1200",
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.baudRateComboBox.Location = new System.Drawing.Point(110, 35);
            this.baudRateComboBox.Name = "baudRateComboBox";
            this.baudRateComboBox.Size = new System.Drawing.Size(126, 24);
            this.baudRateComboBox.TabIndex = 2;
            // 
            // dataBitsLabel
            // 
            this.dataBitsLabel.AutoSize = true;
            this.dataBitsLabel.Location = new System.Drawing.Point(14, 68);
            this.dataBitsLabel.Name = "dataBitsLabel";
            this.dataBitsLabel.Text = "Data bits";
            // 
            // dataBitsComboBox
            // 
            this.dataBitsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataBitsComboBox.Items.AddRange(new object[] {
            "5",
            "6",
            "7",
            "8"});
            this.dataBitsComboBox.Location = new System.Drawing.Point(110, 64);
            this.dataBitsComboBox.Name = "dataBitsComboBox";
            this.dataBitsComboBox.Size = new System.Drawing.Size(126, 24);
            this.dataBitsComboBox.TabIndex = 3;
            // 
            // parityLabel
            // 
            this.parityLabel.AutoSize = true;
            this.parityLabel.Location = new System.Drawing.Point(14, 97);
            this.parityLabel.Name = "parityLabel";
            this.parityLabel.Text = "Parity";
            // 
            // parityComboBox
            // 
            this.parityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.parityComboBox.Items.AddRange(Enum.GetNames(typeof(Parity)));
            this.parityComboBox.Location = new System.Drawing.Point(110, 93);
            this.parityComboBox.Name = "parityComboBox";
            this.parityComboBox.Size = new System.Drawing.Size(126, 24);
            this.parityComboBox.TabIndex = 4;
            // 
            // stopBitsLabel
            // 
            this.stopBitsLabel.AutoSize = true;
            this.stopBitsLabel.Location = new System.Drawing.Point(14, 126);
            this.stopBitsLabel.Name = "stopBitsLabel";
            this.stopBitsLabel.Text = "Stop bits";
            // 
            // stopBitsComboBox
            // 
            this.stopBitsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stopBitsComboBox.Items.AddRange(Enum.GetNames(typeof(StopBits)));
            this.stopBitsComboBox.Location = new System.Drawing.Point(110, 122);
            this.stopBitsComboBox.Name = "stopBitsComboBox";
            this.stopBitsComboBox.Size = new System.Drawing.Size(126, 24);
            this.stopBitsComboBox.TabIndex = 5;
            // 
            // handshakeLabel
            // 
            this.handshakeLabel.AutoSize = true;
            this.handshakeLabel.Location = new System.Drawing.Point(14, 155);
            this.handshakeLabel.Name = "handshakeLabel";
            this.handshakeLabel.Text = "Handshake";
            // 
            // handshakeComboBox
            // 
            this.handshakeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.handshakeComboBox.Items.AddRange(Enum.GetNames(typeof(Handshake)));
            this.handshakeComboBox.Location = new System.Drawing.Point(110, 151);
            this.handshakeComboBox.Name = "handshakeComboBox";
            this.handshakeComboBox.Size = new System.Drawing.Size(126, 24);
            this.handshakeComboBox.TabIndex = 6;
            // 
            // phoneLabel
            // 
            this.phoneLabel.AutoSize = true;
            this.phoneLabel.Location = new System.Drawing.Point(14, 184);
            this.phoneLabel.Name = "phoneLabel";
            this.phoneLabel.Text = "Phone";
            // 
            // phoneTextBox
            // 
            this.phoneTextBox.Location = new System.Drawing.Point(110, 180);
            this.phoneTextBox.Name = "phoneTextBox";
            this.phoneTextBox.Size = new System.Drawing.Size(126, 22);
            this.phoneTextBox.TabIndex = 7;
            // 
            // dialingLabel
            // 
            this.dialingLabel.AutoSize = true;
            this.dialingLabel.Location = new System.Drawing.Point(14, 213);
            this.dialingLabel.Name = "dialingLabel";
            this.dialingLabel.Text = "Dialing";
            // 
            // dialingComboBox
            // 
            this.dialingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dialingComboBox.Items.AddRange(new object[] {
            "Tone",
            "Pulse"});
            this.dialingComboBox.Location = new System.Drawing.Point(110, 209);
            this.dialingComboBox.Name = "dialingComboBox";
            this.dialingComboBox.Size = new System.Drawing.Size(126, 24);
            this.dialingComboBox.TabIndex = 8;
            // 
            // noDataTimeoutLabel
            // 
            this.noDataTimeoutLabel.AutoSize = true;
            this.noDataTimeoutLabel.Location = new System.Drawing.Point(14, 242);
            this.noDataTimeoutLabel.Name = "noDataTimeoutLabel";
            this.noDataTimeoutLabel.Text = "Timeout, ms";
            // 
            // noDataTimeoutNumericUpDown
            // 
            this.noDataTimeoutNumericUpDown.Increment = new decimal(1000);
            this.noDataTimeoutNumericUpDown.Location = new System.Drawing.Point(110, 238);
            this.noDataTimeoutNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.noDataTimeoutNumericUpDown.Minimum = new decimal(-1);
            this.noDataTimeoutNumericUpDown.Name = "noDataTimeoutNumericUpDown";
            this.noDataTimeoutNumericUpDown.Size = new System.Drawing.Size(126, 22);
            this.noDataTimeoutNumericUpDown.TabIndex = 9;
            // 
            // SerialCfg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.portNameLabel);
            this.Controls.Add(this.portNameTextBox);
            this.Controls.Add(this.baudRateLabel);
            this.Controls.Add(this.baudRateComboBox);
            this.Controls.Add(this.dataBitsLabel);
            this.Controls.Add(this.dataBitsComboBox);
            this.Controls.Add(this.parityLabel);
            this.Controls.Add(this.parityComboBox);
            this.Controls.Add(this.stopBitsLabel);
            this.Controls.Add(this.stopBitsComboBox);
            this.Controls.Add(this.handshakeLabel);
            this.Controls.Add(this.handshakeComboBox);
            this.Controls.Add(this.phoneLabel);
            this.Controls.Add(this.phoneTextBox);
            this.Controls.Add(this.dialingLabel);
            this.Controls.Add(this.dialingComboBox);
            this.Controls.Add(this.noDataTimeoutLabel);
            this.Controls.Add(this.noDataTimeoutNumericUpDown);
            this.Name = "SerialCfg";
            this.Size = new System.Drawing.Size(252, 280);
            ((System.ComponentModel.ISupportInitialize)(this.noDataTimeoutNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Builds the link from the current field values, or loads the fields from a given link.
        /// Assigning a link that is not a SerialLink clears the held link and leaves the fields
        /// unchanged.
        /// </summary>
        public Link CfgLink
        {
            get
            {
                Link link = null;
                // Each get builds a new STFConfig from the inputs instead of editing the one held
                // by the link.
                STFConfig stfConfig = new STFConfig();
                stfConfig.serialConfig.port = portNameTextBox.Text;
                // Throws FormatException on an empty or non-numeric baud rate.
                stfConfig.serialConfig.baudrate = int.Parse(baudRateComboBox.Text);
                // The data bits list only allows 5 to 8, so byte.Parse sees one of those once an
                // item is selected.
                stfConfig.serialConfig.dataBits = byte.Parse(dataBitsComboBox.Text);
                // The list items are the enum names in value order, so the index is the value.
                stfConfig.serialConfig.parity = (byte)parityComboBox.SelectedIndex;
                stfConfig.serialConfig.stopBits = (byte)stopBitsComboBox.SelectedIndex;
                stfConfig.serialConfig.handshake = (byte)handshakeComboBox.SelectedIndex;
                stfConfig.phoneNumber = phoneTextBox.Text;
                // 'T' for tone or 'P' for pulse, the letter put after ATD.
                stfConfig.tonalPulse = dialingComboBox.Text[0];
                stfConfig.noDataTimeout = (int)noDataTimeoutNumericUpDown.Value;

                // With no link held, each get returns a new SerialLink. With a link held, its
                // configuration is replaced and the same instance is returned.
                if (this.link == null)
                {
                    link = new SerialLink(stfConfig);
                }
                else
                {
                    this.link.StfCfg = stfConfig;
                    link = this.link;
                }
                return link;
            }
            set
            {
                // The as cast turns any non-SerialLink into null, which also sends the next get
                // down the new-link branch.
                this.link = value as SerialLink;

                // Only a held link is copied into the fields, so a null or non-serial value keeps
                // whatever the user last entered.
                if (this.link != null)
                {
                    STFConfig config = this.link.StfCfg;
                    portNameTextBox.Text = config.serialConfig.port;
                    baudRateComboBox.Text = config.serialConfig.baudrate.ToString();
                    dataBitsComboBox.Text = config.serialConfig.dataBits.ToString();
                    // A stored index outside the list throws ArgumentOutOfRangeException from
                    // SelectedIndex; the same holds for stop bits and handshake.
                    parityComboBox.SelectedIndex = config.serialConfig.parity;
                    stopBitsComboBox.SelectedIndex = config.serialConfig.stopBits;
                    handshakeComboBox.SelectedIndex = config.serialConfig.handshake;
                    phoneTextBox.Text = config.phoneNumber;
                    // Any letter other than 'P' shows Tone, so an unexpected letter comes back as
                    // 'T' on the next get.
                    dialingComboBox.SelectedIndex = (config.tonalPulse == 'P') ? 1 : 0;
                    // A value outside -1 to int.MaxValue throws ArgumentOutOfRangeException from
                    // NumericUpDown.
                    noDataTimeoutNumericUpDown.Value = config.noDataTimeout;
                }
            }
        }

        public SerialCfg()
        {
            // Must run first, because it creates the controls the defaults below are written into.
            InitializeComponent();
            // These defaults apply until CfgLink is set with a SerialLink.
            this.portNameTextBox.Text = "COM1";
            this.baudRateComboBox.Text = "9600";
            this.dataBitsComboBox.Text = "8";
            this.parityComboBox.SelectedIndex = (int)Parity.None;
            // StopBits.One is 1, so the second list item is selected.
            this.stopBitsComboBox.SelectedIndex = (int)StopBits.One;
            this.handshakeComboBox.SelectedIndex = (int)Handshake.None;
            // Index 0 is "Tone", so the getter yields 'T' until the user changes it.
            this.dialingComboBox.SelectedIndex = 0;
            this.noDataTimeoutNumericUpDown.Value = 60000;
        }
    } // SerialCfg
}
