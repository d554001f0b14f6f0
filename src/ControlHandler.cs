/*
 * Screens a key press in a port-number TextBox: Ctrl+C copies the selection, and a typed digit or
 * pasted text is checked so the resulting text must still parse as a ushort.
 */
using System.Windows.Forms;
using System.Text;

namespace SwitchRME
{
	/// <summary>
	/// Summary description for ControlHandler.
	/// </summary>
	internal class ControlHandler	// static class
	{
		public static bool PortTextBoxKeyPress( TextBox textBox, char key )
		{
			// Ctrl+C and any key not matched below return true, and Backspace returns false.
			bool isCorrect = true;

			if ( key == 0x03 )	// ^C
			{
				if ( textBox.SelectionLength > 0 )
					Clipboard.SetText( textBox.Text.Substring( textBox.SelectionStart, textBox.SelectionLength ) );
			}
			else if ( key == 0x08 )	// Backspace
			{
				isCorrect = false;
			}
			else if ( char.IsNumber( key ) || key == 0x16 )	// ^V
			{
				string textToInsert = ( key == 0x16 && Clipboard.ContainsText() )?	// it's paste
					Clipboard.GetText() :
					key.ToString();

				StringBuilder newText = new StringBuilder( textBox.Text );
				newText.Remove( textBox.SelectionStart, textBox.SelectionLength );
				newText.Insert( textBox.SelectionStart, textToInsert );

				ushort value = 0;
				// True means the resulting text is not a valid ushort (0 to 65535). For example,
				// with text 6553 and no selection, typing 6 gives 65536 and returns true, while
				// typing 5 gives 65535 and returns false.
				isCorrect = ! ushort.TryParse( newText.ToString(), out value );
			}

			return isCorrect;
		}
	}
}
