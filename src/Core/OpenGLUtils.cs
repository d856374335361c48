using System;
using System.Drawing;

namespace ZenriVel.PixelEditor.Core
{
	public static class OpenGLUtils
	{
		/// <summary>
		/// The screen's DPI over the 96 DPI that pixel sizes are designed for.
		/// </summary>
		public static float PixelScalingFactor
		{
			get
			{
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				{
					return g.DpiX / 96f;
				}
			}
		}
	}
}
