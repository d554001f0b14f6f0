/*
 * Shows a password prompt that, in authenticate mode, hashes the text with MD5 on every keystroke
 * and compares it with the hash kept in AppModel. On a match it restores the owner form and closes
 * itself. In changePass mode it only collects text, which the caller reads back through
 * GetPassStr. A static flag records whether any instance is on screen.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace SwitchRME
{
	public partial class AuthenticationForm : Form
	{
        public enum EnterPassMode
        {
            changePass,
            authenticate
        }
        private readonly EnterPassMode mode;

        /// <summary>
        /// Shared by every instance: Shown sets it and FormClosed clears it.
        /// </summary>
        protected static Boolean _isShown = false;

        public static Boolean IsShown
        {
            get
            {
                return _isShown;
            }
        }

        #region Constructor
        public AuthenticationForm(EnterPassMode epMode)
        {
            InitializeComponent();
            mode = epMode;
        }
        #endregion

        #region Properties
        public string GetPassStr
        {
            get
            {
                return passwordTextBox.Text;
            }
        }
        #endregion

        #region Control events handlers
        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            // In changePass mode the caller reads GetPassStr, so no check happens here.
            if (mode == EnterPassMode.changePass) { return; }
            string PassHash = ToMD5Str(passwordTextBox.Text);
            // With no stored hash, a fixed built-in hash is accepted instead. The comparison is
            // case-sensitive, which works because ToHexa emits uppercase digits.
            if ((AppModel.Instance.passHash.Length == 0 && PassHash.Equals("21232F297A57A5A743894A0E4A801FC3") ||
                PassHash.Equals(AppModel.Instance.passHash)))
            {
                // Requires the form to have been shown with an owner set.
                this.Owner.Show();
                this.Owner.WindowState = FormWindowState.Normal;
                this.Close();
            }
        }
        #endregion

        #region Methods
        public static string ToMD5Str(string str)
        {
            var md5 = MD5.Create();
            byte[] data = Encoding.UTF8.GetBytes(str);
            byte[] hash = md5.ComputeHash(data, 0, data.Length);
            return ToHexa(hash);
        }

        public static string ToHexa(byte[] data)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                // X2 gives two uppercase hex digits per byte, e.g. 10 becomes "0A", so a 16-byte
                // MD5 yields 32 characters.
                sb.AppendFormat("{0:X2}", data[i]);
            }
            return sb.ToString();
        }
        #endregion

        private void EnterPasswordForm_Shown(object sender, EventArgs e)
        {
            _isShown = true;
        }

        private void EnterPasswordForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            _isShown = false;
        }
    }
}
