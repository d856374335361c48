/*
 * Hosts a 20-pixel, zooming PictureBox in a tool strip; ToolStripRadioButton adds nothing to
 * ToolStripButton.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZenriVel.PixelEditor.Controls
{
	public class ToolStripPictureBox : ToolStripControlHost
	{
		public ToolStripPictureBox()
			: base(new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(20, 20) })
		{
		}

		/// <summary>
		/// Hides the item's own Image and reads and writes the hosted PictureBox's image.
		/// </summary>
		public new Image Image
		{
			get { return ((PictureBox)Control).Image; }
			set { ((PictureBox)Control).Image = value; }
		}
	}

	public class ToolStripRadioButton : ToolStripButton
	{
	}
}
