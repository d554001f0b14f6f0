/*
 * Starts the application with MainForm as the main window. An exception escaping the message loop
 * is shown with its message, target method and stack trace, after which Main returns.
 */
using System;
using System.Windows.Forms;
namespace SwitchRME
{
  static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
      [STAThread]
      static void Main()
      {
        try
        {
          Application.EnableVisualStyles();
          Application.SetCompatibleTextRenderingDefault(false);
          Application.Run(new MainForm());
        }
        catch (Exception ex)
        {
          MessageBox.Show(String.Format("Message: {0}\r\nTarget: {1}\r\nTrace: {2}", 
            ex.Message, ex.TargetSite, ex.StackTrace));
        }
      }
    }
}
