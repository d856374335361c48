/*
 * Intensity-data states OK, WORKING and ERROR, and a playback state that has only Stopped.
 */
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
