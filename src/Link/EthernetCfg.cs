/*
 * Provides a form for a socket link's settings and converts between its controls and an
 * EthernetConfig value. Setting CfgLink with an EthernetLink copies that link's configuration into
 * the controls and remembers the link. Reading CfgLink builds a fresh EthernetConfig from the
 * controls, then either stores it on the remembered link or wraps it in a new EthernetLink. The
 * ATSWP checkbox decides whether the self id and modem id boxes can be edited.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using IPAddressControlLib;
using System.Windows.Forms;

namespace SwitchRME.Link
{
    /// <summary>
    /// The ethernet specific link configuration control.
    /// </summary>
    public class EthernetCfg : UserControl, IIntCfgControl
    {
        private IContainer components = null;
        private System.Windows.Forms.Label socketRoleLabel;
        private System.Windows.Forms.ComboBox socketRoleComboBox;
        private System.Windows.Forms.TextBox modemIdTextBox;
        private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.TextBox selfIdTextBox;
        private System.Windows.Forms.Label _gprsIPLabel;
        private System.Windows.Forms.Label modemIdLabel;
        private System.Windows.Forms.Label _gprsPortLabel;
        private System.Windows.Forms.Label selfIdLabel;
        private System.Windows.Forms.CheckBox atswpEnableCheckBox;
        private IPAddressControlLib.IPAddressControl ipAddressControl;

        /// <summary>
        /// Releases the designer container only when disposing is true, then lets the base control
        /// release the rest.
        /// </summary>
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
        protected EthernetLink link;

        /// <summary>
        /// Creates, positions and wires every child control; the constructor must call it before it
        /// touches any of them.
        /// </summary>
        private void InitializeComponent()
        {
            this.socketRoleLabel = new System.Windows.Forms.Label();
            this.socketRoleComboBox = new System.Windows.Forms.ComboBox();
            this.modemIdTextBox = new System.Windows.Forms.TextBox();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.selfIdTextBox = new System.Windows.Forms.TextBox();
            this._gprsIPLabel = new System.Windows.Forms.Label();
            this.modemIdLabel = new System.Windows.Forms.Label();
            this._gprsPortLabel = new System.Windows.Forms.Label();
            this.selfIdLabel = new System.Windows.Forms.Label();
            this.atswpEnableCheckBox = new System.Windows.Forms.CheckBox();
            this.ipAddressControl = new IPAddressControlLib.IPAddressControl();
            this.SuspendLayout();
            // 
            // socketRoleLabel
            // 
            this.socketRoleLabel.AutoSize = true;
            this.socketRoleLabel.Location = new System.Drawing.Point(14, 10);
            this.socketRoleLabel.Name = "socketRoleLabel";
            this.socketRoleLabel.Size = new System.Drawing.Size(37, 17);
            this.socketRoleLabel.TabIndex = 0;
            this.socketRoleLabel.Text = "Role";
            // 
            // socketRoleComboBox
            // 
            this.socketRoleComboBox.FormattingEnabled = true;
            this.socketRoleComboBox.Items.AddRange(new object[] {
            "Client",
            "Server"});
            this.socketRoleComboBox.Location = new System.Drawing.Point(110, 6);
            this.socketRoleComboBox.Name = "socketRoleComboBox";
            this.socketRoleComboBox.Size = new System.Drawing.Size(126, 24);
            this.socketRoleComboBox.TabIndex = 1;
            // 
            // modemIdTextBox
            // 
            this.modemIdTextBox.Location = new System.Drawing.Point(110, 238);
            this.modemIdTextBox.Name = "modemIdTextBox";
            this.modemIdTextBox.Size = new System.Drawing.Size(126, 22);
            this.modemIdTextBox.TabIndex = 6;
            this.modemIdTextBox.Text = "CLIENT_1";
            // 
            // portTextBox
            // 
            this.portTextBox.Location = new System.Drawing.Point(110, 93);
            this.portTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.portTextBox.MaxLength = 5;
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(126, 22);
            this.portTextBox.TabIndex = 3;
            this.portTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.portTextBox_KeyPress);
            // 
            // selfIdTextBox
            // 
            this.selfIdTextBox.Location = new System.Drawing.Point(110, 210);
            this.selfIdTextBox.MaxLength = 20;
            this.selfIdTextBox.Name = "selfIdTextBox";
            this.selfIdTextBox.Size = new System.Drawing.Size(126, 22);
            this.selfIdTextBox.TabIndex = 5;
            this.selfIdTextBox.Text = "ATSSERV";
            // 
            // _gprsIPLabel
            // 
            this._gprsIPLabel.AutoSize = true;
            this._gprsIPLabel.Location = new System.Drawing.Point(14, 67);
            this._gprsIPLabel.Name = "_gprsIPLabel";
            this._gprsIPLabel.Size = new System.Drawing.Size(75, 17);
            this._gprsIPLabel.TabIndex = 0;
            this._gprsIPLabel.Text = "IP address";
            // 
            // modemIdLabel
            // 
            this.modemIdLabel.AutoSize = true;
            this.modemIdLabel.Location = new System.Drawing.Point(14, 241);
            this.modemIdLabel.Name = "modemIdLabel";
            this.modemIdLabel.Size = new System.Drawing.Size(69, 17);
            this.modemIdLabel.TabIndex = 0;
            this.modemIdLabel.Text = "Modem Id";
            // 
            // _gprsPortLabel
            // 
            this._gprsPortLabel.AutoSize = true;
            this._gprsPortLabel.Location = new System.Drawing.Point(14, 96);
            this._gprsPortLabel.Name = "_gprsPortLabel";
            this._gprsPortLabel.Size = new System.Drawing.Size(34, 17);
            this._gprsPortLabel.TabIndex = 0;
            this._gprsPortLabel.Text = "Port";
            // 
            // selfIdLabel
            // 
            this.selfIdLabel.AutoSize = true;
            this.selfIdLabel.Location = new System.Drawing.Point(15, 213);
            this.selfIdLabel.Name = "selfIdLabel";
            this.selfIdLabel.Size = new System.Drawing.Size(47, 17);
            this.selfIdLabel.TabIndex = 0;
            this.selfIdLabel.Text = "Self Id";
            // 
            // atswpEnableCheckBox
            // 
            this.atswpEnableCheckBox.AutoSize = true;
            this.atswpEnableCheckBox.Location = new System.Drawing.Point(17, 184);
            this.atswpEnableCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.atswpEnableCheckBox.Name = "atswpEnableCheckBox";
            this.atswpEnableCheckBox.Size = new System.Drawing.Size(124, 21);
            this.atswpEnableCheckBox.TabIndex = 4;
            this.atswpEnableCheckBox.Text = "Enable ATSWP";
            this.atswpEnableCheckBox.UseVisualStyleBackColor = true;
            this.atswpEnableCheckBox.CheckedChanged += new System.EventHandler(this.atswpEnableCheckBox_CheckedChanged);
            // 
            // ipAddressControl
            // 
            this.ipAddressControl.AllowInternalTab = false;
            this.ipAddressControl.AutoHeight = true;
            this.ipAddressControl.BackColor = System.Drawing.SystemColors.Window;
            this.ipAddressControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipAddressControl.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.ipAddressControl.Location = new System.Drawing.Point(110, 64);
            this.ipAddressControl.Margin = new System.Windows.Forms.Padding(4);
            this.ipAddressControl.MinimumSize = new System.Drawing.Size(114, 22);
            this.ipAddressControl.Name = "ipAddressControl";
            this.ipAddressControl.ReadOnly = false;
            this.ipAddressControl.Size = new System.Drawing.Size(126, 22);
            this.ipAddressControl.TabIndex = 2;
            this.ipAddressControl.Text = "127.0.0.1";
            // 
            // EthernetCfg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.socketRoleLabel);
            this.Controls.Add(this.socketRoleComboBox);
            this.Controls.Add(this.modemIdTextBox);
            this.Controls.Add(this.portTextBox);
            this.Controls.Add(this.selfIdTextBox);
            this.Controls.Add(this._gprsIPLabel);
            this.Controls.Add(this.modemIdLabel);
            this.Controls.Add(this._gprsPortLabel);
            this.Controls.Add(this.selfIdLabel);
            this.Controls.Add(this.atswpEnableCheckBox);
            this.Controls.Add(this.ipAddressControl);
            this.Name = "EthernetCfg";
            this.Size = new System.Drawing.Size(252, 280);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public Link CfgLink
        {
            get
            {
                Link link = null;
                EthernetConfig ethernetConfig = new EthernetConfig();
                ethernetConfig.tcpipConfig.host = ipAddressControl.Text;
                // Throws on an empty or non-numeric box, and on five-digit values above 65535 such
                // as 70000, which MaxLength 5 still lets the user type.
                ethernetConfig.tcpipConfig.port = UInt16.Parse(portTextBox.Text);
                ethernetConfig.socketRole = socketRoleComboBox.Text;
                ethernetConfig.atswpEnable = atswpEnableCheckBox.Checked;
                ethernetConfig.modemId = modemIdTextBox.Text;
                ethernetConfig.selfId = selfIdTextBox.Text;

                // With no remembered link, each read returns a new EthernetLink; otherwise the
                // remembered link's configuration is replaced in place and that same object is
                // returned, so earlier holders of it see the change.
                if (this.link == null)
                {
                    link = new EthernetLink(ethernetConfig);
                }
                else
                {
                    this.link.EthCfg = ethernetConfig;
                    link = this.link;
                }
                return link;
            }
            set
            {
                // Any non-Ethernet link, or null, forgets the remembered link and leaves the
                // controls showing their current values.
                if (value is EthernetLink)
                {
                    this.link = (EthernetLink)value;
                }
                else
                {
                    this.link = null;
                }

                if (this.link != null)
                {
                    EthernetConfig config = this.link.EthCfg;
                    ipAddressControl.Text = config.tcpipConfig.host;
                    portTextBox.Text = config.tcpipConfig.port.ToString();
                    socketRoleComboBox.Text = config.socketRole;
                    // Changing Checked raises CheckedChanged, which brings the id boxes' enabled
                    // state back in line with the checkbox.
                    atswpEnableCheckBox.Checked = config.atswpEnable;
                    selfIdTextBox.Text = config.selfId;
                    modemIdTextBox.Text = config.modemId;
                }
            }
        }

        public EthernetCfg()
        {
            InitializeComponent();
            // These defaults run after layout and override the designer values; turning the
            // checkbox on keeps both id boxes enabled.
            this.socketRoleComboBox.Text = "Server";
            this.portTextBox.Text = "35002";
            this.atswpEnableCheckBox.Checked = true;
        }

        private void portTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled to true drops the keystroke; the shared helper decides from the box
            // and the typed character.
            e.Handled = ControlHandler.PortTextBoxKeyPress((TextBox)sender, e.KeyChar);
        }

        private void atswpEnableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The chained assignment gives both id boxes the checkbox's current state.
            this.selfIdTextBox.Enabled =
                this.modemIdTextBox.Enabled =
                this.atswpEnableCheckBox.Checked;
        }


    } // EthernetCfg

    /// <summary>
    /// Structure to hold the ethernet specific configuration.
    /// </summary>
    public struct EthernetConfig
    {
        public TCPIPConfig tcpipConfig;
        public string socketRole;       // 'Client' or 'Server'
        public bool atswpEnable;
        public string selfId;
        public string modemId;
    }

    /// <summary>
    /// This is the interface that is given back to the execution thread to set the Link parameters.
    /// </summary>
    internal interface IIntCfgControl
    {
        /// <summary>
        /// Gets the Link configured by the current form, or loads
        /// the form from the given Link.
        /// </summary>
        /// <returns>The Link configuration for the form.</returns>
        Link CfgLink { get; set; }

    }

    /// <summary>
    /// Strut to hold Serial Transfer File specific configuration.
    /// </summary>
    public struct STFConfig
    {
        public SerialConfig serialConfig;
        public string phoneNumber;
        public char tonalPulse;
        public int noDataTimeout;
    }

    public struct SerialConfig
    {
        public string port;
        public int baudrate;
        public byte parity;
        public byte dataBits;
        public byte stopBits;
        public byte handshake;
    }

    public struct TCPIPConfig
    {
        public string host;
        /// <summary>
        /// As a ushort, the port is limited to 0 through 65535.
        /// </summary>
        public ushort port;
    }
}
