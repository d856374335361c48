/*
 * Shows load warnings, read-only, in a scrolling text box above an OK button that Enter also
 * presses.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZenriVel.PixelEditor
{
	public class FormLoadFileWarnings : Form
	{
		private readonly TextBox m_TextBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };

		public FormLoadFileWarnings()
		{
			Text = "Warnings";
			ClientSize = new Size(480, 240);
			ShowInTaskbar = false;
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			// It is added before the bottom-docked button, so it fills only the space the button
			// leaves.
			Controls.Add(m_TextBox);
			Controls.Add(ok);
			AcceptButton = ok;
		}

		public string WarningText
		{
			get { return m_TextBox.Text; }
			// Trimmed, and every line end turned into \r\n, the only break a multiline TextBox
			// shows: "a\nb\r\nc" becomes "a\r\nb\r\nc".
			set { m_TextBox.Text = value.Trim().Replace("\r\n", "\n").Replace("\n", "\r\n"); }
		}
	}
}
