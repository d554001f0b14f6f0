namespace SwitchRME
{
    partial class CreateDLForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.softIpAddressControl = new IPAddressControlLib.IPAddressControl();
            this.softPortTextBox = new System.Windows.Forms.TextBox();
            this._softPortLabel = new System.Windows.Forms.Label();
            this._softIpLabel = new System.Windows.Forms.Label();
            this._applyButton = new System.Windows.Forms.Button();
            this.ccfgTabControl = new System.Windows.Forms.TabControl();
            this.softCCfgTabPage = new System.Windows.Forms.TabPage();
            this.basicCCfgTabPage = new System.Windows.Forms.TabPage();
            this.basicTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.basicLinkTypeComboBox = new System.Windows.Forms.ComboBox();
            this.reserveTabPage = new System.Windows.Forms.TabPage();
            this.reserveTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.reserveLinkTypeComboBox = new System.Windows.Forms.ComboBox();
            this.ccfgTabControl.SuspendLayout();
            this.softCCfgTabPage.SuspendLayout();
            this.basicCCfgTabPage.SuspendLayout();
            this.basicTableLayoutPanel.SuspendLayout();
            this.reserveTabPage.SuspendLayout();
            this.reserveTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // softIpAddressControl
            // 
            this.softIpAddressControl.AllowInternalTab = false;
            this.softIpAddressControl.AutoHeight = true;
            this.softIpAddressControl.BackColor = System.Drawing.SystemColors.Window;
            this.softIpAddressControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.softIpAddressControl.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.softIpAddressControl.Location = new System.Drawing.Point(110, 12);
            this.softIpAddressControl.Margin = new System.Windows.Forms.Padding(4);
            this.softIpAddressControl.MinimumSize = new System.Drawing.Size(114, 22);
            this.softIpAddressControl.Name = "softIpAddressControl";
            this.softIpAddressControl.ReadOnly = false;
            this.softIpAddressControl.Size = new System.Drawing.Size(126, 22);
            this.softIpAddressControl.TabIndex = 3;
            this.softIpAddressControl.Text = "127.0.0.1";
            // 
            // softPortTextBox
            // 
            this.softPortTextBox.Location = new System.Drawing.Point(110, 40);
            this.softPortTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.softPortTextBox.MaxLength = 5;
            this.softPortTextBox.Name = "softPortTextBox";
            this.softPortTextBox.Size = new System.Drawing.Size(126, 22);
            this.softPortTextBox.TabIndex = 4;
            this.softPortTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._softPortTextBox_KeyPress);
            // 
            // _softPortLabel
            // 
            this._softPortLabel.AutoSize = true;
            this._softPortLabel.Location = new System.Drawing.Point(22, 43);
            this._softPortLabel.Name = "_softPortLabel";
            this._softPortLabel.Size = new System.Drawing.Size(34, 17);
            this._softPortLabel.TabIndex = 0;
            this._softPortLabel.Text = "Port";
            // 
            // _softIpLabel
            // 
            this._softIpLabel.AutoSize = true;
            this._softIpLabel.Location = new System.Drawing.Point(22, 12);
            this._softIpLabel.Name = "_softIpLabel";
            this._softIpLabel.Size = new System.Drawing.Size(75, 17);
            this._softIpLabel.TabIndex = 0;
            this._softIpLabel.Text = "IP address";
            // 
            // _applyButton
            // 
            this._applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._applyButton.Location = new System.Drawing.Point(182, 387);
            this._applyButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._applyButton.Name = "_applyButton";
            this._applyButton.Size = new System.Drawing.Size(107, 26);
            this._applyButton.TabIndex = 2;
            this._applyButton.Text = "Применить";
            this._applyButton.UseVisualStyleBackColor = true;
            this._applyButton.Click += new System.EventHandler(this._applyButton_Click);
            // 
            // ccfgTabControl
            // 
            this.ccfgTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ccfgTabControl.Controls.Add(this.softCCfgTabPage);
            this.ccfgTabControl.Controls.Add(this.basicCCfgTabPage);
            this.ccfgTabControl.Controls.Add(this.reserveTabPage);
            this.ccfgTabControl.Location = new System.Drawing.Point(12, 12);
            this.ccfgTabControl.Name = "ccfgTabControl";
            this.ccfgTabControl.SelectedIndex = 0;
            this.ccfgTabControl.Size = new System.Drawing.Size(277, 370);
            this.ccfgTabControl.TabIndex = 1;
            // 
            // softCCfgTabPage
            // 
            this.softCCfgTabPage.Controls.Add(this.softIpAddressControl);
            this.softCCfgTabPage.Controls.Add(this.softPortTextBox);
            this.softCCfgTabPage.Controls.Add(this._softIpLabel);
            this.softCCfgTabPage.Controls.Add(this._softPortLabel);
            this.softCCfgTabPage.Location = new System.Drawing.Point(4, 25);
            this.softCCfgTabPage.Name = "softCCfgTabPage";
            this.softCCfgTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.softCCfgTabPage.Size = new System.Drawing.Size(269, 341);
            this.softCCfgTabPage.TabIndex = 0;
            this.softCCfgTabPage.Text = "Software";
            this.softCCfgTabPage.UseVisualStyleBackColor = true;
            // 
            // basicCCfgTabPage
            // 
            this.basicCCfgTabPage.Controls.Add(this.basicTableLayoutPanel);
            this.basicCCfgTabPage.Location = new System.Drawing.Point(4, 25);
            this.basicCCfgTabPage.Name = "basicCCfgTabPage";
            this.basicCCfgTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.basicCCfgTabPage.Size = new System.Drawing.Size(269, 341);
            this.basicCCfgTabPage.TabIndex = 1;
            this.basicCCfgTabPage.Text = "Basic";
            this.basicCCfgTabPage.UseVisualStyleBackColor = true;
            // 
            // basicTableLayoutPanel
            // 
            this.basicTableLayoutPanel.ColumnCount = 1;
            this.basicTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.basicTableLayoutPanel.Controls.Add(this.basicLinkTypeComboBox, 0, 0);
            this.basicTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
            this.basicTableLayoutPanel.Name = "basicTableLayoutPanel";
            this.basicTableLayoutPanel.RowCount = 2;
            this.basicTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.basicTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.basicTableLayoutPanel.Size = new System.Drawing.Size(283, 336);
            this.basicTableLayoutPanel.TabIndex = 5;
            // 
            // basicLinkTypeComboBox
            // 
            this.basicLinkTypeComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.basicLinkTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.basicLinkTypeComboBox.FormattingEnabled = true;
            this.basicLinkTypeComboBox.Items.AddRange(new object[] {
            "SerialLink",
            "EthernetLink"});
            this.basicLinkTypeComboBox.Location = new System.Drawing.Point(81, 3);
            this.basicLinkTypeComboBox.Name = "basicLinkTypeComboBox";
            this.basicLinkTypeComboBox.Size = new System.Drawing.Size(121, 24);
            this.basicLinkTypeComboBox.TabIndex = 3;
            this.basicLinkTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.basicLinkTypeComboBox_TextChanged);
            // 
            // reserveTabPage
            // 
            this.reserveTabPage.Controls.Add(this.reserveTableLayoutPanel);
            this.reserveTabPage.Location = new System.Drawing.Point(4, 25);
            this.reserveTabPage.Name = "reserveTabPage";
            this.reserveTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.reserveTabPage.Size = new System.Drawing.Size(269, 341);
            this.reserveTabPage.TabIndex = 2;
            this.reserveTabPage.Text = "Reserve";
            this.reserveTabPage.UseVisualStyleBackColor = true;
            // 
            // reserveTableLayoutPanel
            // 
            this.reserveTableLayoutPanel.ColumnCount = 1;
            this.reserveTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.reserveTableLayoutPanel.Controls.Add(this.reserveLinkTypeComboBox, 0, 0);
            this.reserveTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
            this.reserveTableLayoutPanel.Name = "reserveTableLayoutPanel";
            this.reserveTableLayoutPanel.RowCount = 2;
            this.reserveTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.reserveTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.reserveTableLayoutPanel.Size = new System.Drawing.Size(283, 336);
            this.reserveTableLayoutPanel.TabIndex = 4;
            // 
            // reserveLinkTypeComboBox
            // 
            this.reserveLinkTypeComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.reserveLinkTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.reserveLinkTypeComboBox.FormattingEnabled = true;
            this.reserveLinkTypeComboBox.Items.AddRange(new object[] {
            "SerialLink",
            "EthernetLink"});
            this.reserveLinkTypeComboBox.Location = new System.Drawing.Point(81, 3);
            this.reserveLinkTypeComboBox.Name = "reserveLinkTypeComboBox";
            this.reserveLinkTypeComboBox.Size = new System.Drawing.Size(121, 24);
            this.reserveLinkTypeComboBox.TabIndex = 3;
            this.reserveLinkTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.reserveLinkTypeComboBox_TextChanged);
            // 
            // CreateDLForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 423);
            this.Controls.Add(this.ccfgTabControl);
            this.Controls.Add(this._applyButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MinimumSize = new System.Drawing.Size(310, 454);
            this.Name = "CreateDLForm";
            this.ShowInTaskbar = false;
            this.Text = "Links";
            this.ccfgTabControl.ResumeLayout(false);
            this.softCCfgTabPage.ResumeLayout(false);
            this.softCCfgTabPage.PerformLayout();
            this.basicCCfgTabPage.ResumeLayout(false);
            this.basicTableLayoutPanel.ResumeLayout(false);
            this.reserveTabPage.ResumeLayout(false);
            this.reserveTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.TextBox softPortTextBox;
        private System.Windows.Forms.Label _softPortLabel;
        private System.Windows.Forms.Label _softIpLabel;
        private System.Windows.Forms.Button _applyButton;
        private IPAddressControlLib.IPAddressControl softIpAddressControl;
        private System.Windows.Forms.TabControl ccfgTabControl;
        private System.Windows.Forms.TabPage softCCfgTabPage;
        private System.Windows.Forms.TabPage basicCCfgTabPage;
        private System.Windows.Forms.TabPage reserveTabPage;
        private System.Windows.Forms.ComboBox reserveLinkTypeComboBox;
        private System.Windows.Forms.TableLayoutPanel reserveTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel basicTableLayoutPanel;
        private System.Windows.Forms.ComboBox basicLinkTypeComboBox;
    }
}
