using System.Windows.Forms;

namespace ZenriVel.PixelEditor.Controls
{
	/// <summary>
	/// A list box without a scroll bar of its own: the tab's vScrollBar1 and the mouse wheel
	/// scroll it, together with the grid.
	/// </summary>
	public class PE_ListBox_NoScroll : ListBox
	{
		private const int WS_VSCROLL = 0x00200000;

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.Style &= ~WS_VSCROLL;
				return cp;
			}
		}
	}
}
