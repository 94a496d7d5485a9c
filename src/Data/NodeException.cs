/*
 * Exception types for node errors, and a helper that shows a message as a warning box.
 */
using System;
using System.Windows.Forms;

namespace FormatDefinition.Data
{
    /// <summary>
    /// Base class
    /// </summary>
	public abstract class NodeException:Exception
	{
		public NodeException(string text):base(text)
		{
		}
    }

    /// <summary>
    /// RegexParsingException
    /// </summary>
    public class RegexParsingException : NodeException
    {
        public RegexParsingException(string msg)
            : base(msg)
        {
        }
    }

    public class ExceptionHelper
    {
        public static void PopupErrorMessage(string msg)
        {
            // Shows the box with no owner window and an empty caption; only an OK button is
            // offered.
            MessageBox.Show(null, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }
    }
}
