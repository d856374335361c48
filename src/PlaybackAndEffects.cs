/*
 * Declares an empty playback interface, two empty classes and a WinForms menu item.
 */
namespace ZenriVel.PixelEditor
{
	public interface IPropPlayback
	{
	}

	public class rgbEffectsMixClass
	{
	}

	public class VisualEffectsMenuItem : System.Windows.Forms.ToolStripMenuItem
	{
	}
}
