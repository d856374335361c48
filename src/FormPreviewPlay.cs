using System.Windows.Forms;

namespace ZenriVel.PixelEditor
{
	/// <summary>
	/// The preview's playback window; playback itself is not part of this program yet.
	/// </summary>
	public class FormPreviewPlay : Form
	{
	}
}
