namespace ZenriVel.PixelEditor.Core
{
	public enum IntensityDataStateEnum
	{
		OK,
		WORKING,
		ERROR
	}

	public enum PlayStateEnum
	{
		Stopped
	}
}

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
