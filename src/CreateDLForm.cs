/*
 * Dialog that edits or builds a double link made of a software Ethernet link and two modem links,
 * basic and reserve. The constructor passes the given link to the DoubleLink setter, which fills
 * the fields or, for null, sets defaults. Each combo box change swaps the matching settings
 * control into row 1 of its table panel. Apply reads DoubleLink, whose getter builds a new link or
 * writes the fields back into the existing one, then raises OnApply and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SwitchRME.Link;

namespace SwitchRME
{
  public partial class CreateDLForm : Form
  {
    #region Private fields

    /// <summary>
    /// Link being edited; null until the getter creates one, after which later reads update this
    /// same object.
    /// </summary>
    Double doubleLink;
    /// <summary>
    /// One settings control per link type and channel, created once with the form; switching a
    /// combo box back and forth reuses them, so earlier entries stay.
    /// </summary>
    SerialCfg basicStfCfg = new SerialCfg();
    SerialCfg reserveStfCfg = new SerialCfg();
    EthernetCfg basicEthCfg = new EthernetCfg();
    EthernetCfg reserveEthCfg = new EthernetCfg();

    #endregion

    #region Public properties
    /// <summary>
    /// Raised by Apply with the resulting link as the event object.
    /// </summary>
    public event EventHandler<ObjectEventArgs> OnApply;
    public Double DoubleLink
    {
      // Reading has side effects: the first read on a new form creates the link from the fields,
      // and later reads call Modify. Port text that ushort.Parse rejects throws here; empty text
      // gives FormatException and "70000" gives OverflowException.
      get
      {
        if (doubleLink == null)
        {
          // If Create throws, the field stays null, so the next read tries Create again.
          doubleLink = Create();
        }
        else
        {
          Modify();
        }
        return doubleLink;
      }
      set
      {
        doubleLink = value;
        if (doubleLink == null)
        {
          // Defaults for a new link. Setting the combo box text fires SelectedIndexChanged, which
          // places the matching settings control in row 1 of the panel.
          softPortTextBox.Text = "35001";
          basicLinkTypeComboBox.Text = "SerialLink";
          reserveLinkTypeComboBox.Text = "EthernetLink";
          return;
        }
        // The software link is taken to be an EthernetLink; its host and port fill the first tab.
        EthernetConfig eth = ((EthernetLink)value.SoftLink).EthCfg;
        softIpAddressControl.Text = eth.tcpipConfig.host;
        softPortTextBox.Text = eth.tcpipConfig.port.ToString();

        // The type name must match a combo box item exactly ("SerialLink" or "EthernetLink"). The
        // SelectedIndexChanged handler must place the control in row 1 before the next line reads
        // it, or the cast gets null.
        basicLinkTypeComboBox.Text = value.ModemBLink.GetType().Name;
        IIntCfgControl iiccIntCfgControl = (IIntCfgControl)basicTableLayoutPanel.GetControlFromPosition(0, 1);
        iiccIntCfgControl.CfgLink = value.ModemBLink;

        reserveLinkTypeComboBox.Text = value.ModemRLink.GetType().Name;
        iiccIntCfgControl = (IIntCfgControl)reserveTableLayoutPanel.GetControlFromPosition(0, 1);
        iiccIntCfgControl.CfgLink = value.ModemRLink;
      }
    }
    #endregion
    #region Public constructors
    public CreateDLForm(Double doubleLink)
    {
      InitializeComponent();
      DoubleLink = doubleLink;
    }

    #endregion
    #region Private method
    private void _applyButton_Click(object sender, EventArgs e)
    {
      Double doubleLink;
      try
      {
        doubleLink = DoubleLink;
      }
      catch (Exception err) when (err is FormatException || err is OverflowException)
      {
        // An empty or too large number keeps the dialog open.
        MessageBox.Show(this, err.Message);
        return;
      }
      // Only a link that was read without error reaches subscribers.
      RaiseOnApply(doubleLink);
      Close();
    }

    /// <summary>
    /// Builds a fresh link: a server-role Ethernet config from the IP and port fields, and the
    /// modem links from whichever settings controls sit in row 1 of the two panels.
    /// </summary>
    private Double Create()
    {
      Double doubleLink = new Double();

      doubleLink.label = "New Double Link";
      // software model
      EthernetConfig eth = new EthernetConfig();
      eth.tcpipConfig.host = softIpAddressControl.Text;
      // Parsed before the modem controls are read, so a bad port stops the build here.
      eth.tcpipConfig.port = ushort.Parse(softPortTextBox.Text);
      eth.socketRole = "Server";
      eth.atswpEnable = false;
      eth.modemId = "";
      eth.selfId = "";
      doubleLink.SoftLink = new EthernetLink(eth);
      // modem control settings
      IIntCfgControl iiccIntCfgControl = null;
      iiccIntCfgControl = (IIntCfgControl)basicTableLayoutPanel.GetControlFromPosition(0, 1);
      doubleLink.ModemBLink = iiccIntCfgControl.CfgLink;
      iiccIntCfgControl = (IIntCfgControl)reserveTableLayoutPanel.GetControlFromPosition(0, 1);
      doubleLink.ModemRLink = iiccIntCfgControl.CfgLink;
      
      return doubleLink;
    }

    /// <summary>
    /// Same field reads as Create, but written into the existing link's software config and modem
    /// link properties.
    /// </summary>
    private void Modify()
    {
      // software model
      EthernetConfig eth = ((EthernetLink)doubleLink.SoftLink).EthCfg;
      eth.tcpipConfig.host = softIpAddressControl.Text;
      eth.tcpipConfig.port = ushort.Parse(softPortTextBox.Text);
      eth.socketRole = "Server";
      eth.atswpEnable = false;
      eth.modemId = "";
      eth.selfId = "";
      ((EthernetLink)doubleLink.SoftLink).EthCfg = eth;
      // modem control settings
      IIntCfgControl iiccIntCfgControl = null;
      iiccIntCfgControl = (IIntCfgControl)basicTableLayoutPanel.GetControlFromPosition(0, 1);
      doubleLink.ModemBLink = iiccIntCfgControl.CfgLink;
      iiccIntCfgControl = (IIntCfgControl)reserveTableLayoutPanel.GetControlFromPosition(0, 1);
      doubleLink.ModemRLink = iiccIntCfgControl.CfgLink;
    }
    private void RaiseOnApply(Double doubleLink)
    {
      if (OnApply != null)
      {
        OnApply(this, new ObjectEventArgs(doubleLink));
      }
    }
    private void _softPortTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
      // The helper's result becomes Handled; true keeps the key out of the box.
      e.Handled = SwitchRME.ControlHandler.PortTextBoxKeyPress((TextBox)sender, e.KeyChar);
    }

    /// <summary>
    /// Row 1 holds one control at a time, so the old one is removed before the new one is added.
    /// Text other than the two item names leaves row 1 empty.
    /// </summary>
    private void basicLinkTypeComboBox_TextChanged(object sender, EventArgs e)
    {
      Control ctrl = basicTableLayoutPanel.GetControlFromPosition(0, 1);
      if (ctrl != null)
      {
        basicTableLayoutPanel.Controls.Remove(ctrl);
      }
      if (basicLinkTypeComboBox.Text == "SerialLink")
      {
        basicTableLayoutPanel.Controls.Add(basicStfCfg, 0, 1);
      }
      else if (basicLinkTypeComboBox.Text == "EthernetLink")
      {
        basicTableLayoutPanel.Controls.Add(basicEthCfg, 0, 1);
      }
    }

    /// <summary>
    /// Same swap as the basic handler, using the reserve panel and its own two controls.
    /// </summary>
    private void reserveLinkTypeComboBox_TextChanged(object sender, EventArgs e)
    {
      Control ctrl = reserveTableLayoutPanel.GetControlFromPosition(0, 1);
      if (ctrl != null)
      {
        reserveTableLayoutPanel.Controls.Remove(ctrl);
      }
      if (reserveLinkTypeComboBox.Text == "SerialLink")
      {
        reserveTableLayoutPanel.Controls.Add(reserveStfCfg, 0, 1);
      }
      else if (reserveLinkTypeComboBox.Text == "EthernetLink")
      {
        reserveTableLayoutPanel.Controls.Add(reserveEthCfg, 0, 1);
      }
    }
    #endregion
  }
}
