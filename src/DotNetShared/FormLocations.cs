using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenriVel.DotNetShared
{
	public static class FormLocations
	{
		/// <summary>
		/// The rectangle moved so that it lies inside the working area of the screen it is on.
		/// </summary>
		public static Rectangle ConstrainToScreen(Rectangle rectangle)
		{
			Rectangle area = Screen.FromRectangle(rectangle).WorkingArea;
			rectangle.X = Math.Max(area.Left, Math.Min(rectangle.X, area.Right - rectangle.Width));
			rectangle.Y = Math.Max(area.Top, Math.Min(rectangle.Y, area.Bottom - rectangle.Height));
			return rectangle;
		}
	}
}
