using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenriVel.PixelEditor.Controls
{
	/// <summary>
	/// The timeline over the grid: a band with a tick each second and time labels, scaled so
	/// that FitToScreen fits the whole sequence to the width.
	/// </summary>
	public class PE_Timeline_Animation_Control : UserControl
	{
		private string m_UserMessage = "";

		protected int m_TotalCentiseconds;
		protected float m_PixelsPerCentisecond = 1;

		public event EventHandler ZoomChanged;

		public PE_Timeline_Animation_Control()
		{
			DoubleBuffered = true;
		}

		public Color MarkerColor { get; set; }
		public Color TimelineBackColor { get; set; }
		public int TimelineHeight { get; set; }
		public Color WaveColor { get; set; }
		public int WaveWidth { get; set; }

		/// <summary>
		/// Pixels under the band for the waveform; 0 hides it.
		/// </summary>
		public int WaveformHeight { get; set; }

		public string UserMessage
		{
			get { return m_UserMessage; }
			set
			{
				m_UserMessage = value;
				Invalidate();
			}
		}

		public void InitTimeline(int totalCentiseconds)
		{
			m_TotalCentiseconds = totalCentiseconds;
		}

		public void FitToScreen()
		{
			m_PixelsPerCentisecond = (float)ClientSize.Width / Math.Max(1, m_TotalCentiseconds);
			Invalidate();
			ZoomChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The centisecond at x, or -1 outside the sequence.
		/// </summary>
		public int Pixel2Centisecond(int x)
		{
			int cs = (int)(x / m_PixelsPerCentisecond);
			return (x < 0 || cs >= m_TotalCentiseconds) ? -1 : cs;
		}

		/// <summary>
		/// An animation has no media to load.
		/// </summary>
		public virtual void LoadMediaFile(string filename)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			// Labels go every labelSeconds so that they don't overlap; ticks go every second.
			int labelSeconds = 1;
			while (labelSeconds * 100 * m_PixelsPerCentisecond < 40)
			{
				labelSeconds *= 2;
			}
			using (Brush back = new SolidBrush(TimelineBackColor))
			using (Brush text = new SolidBrush(MarkerColor))
			using (Pen marker = new Pen(MarkerColor))
			{
				g.FillRectangle(back, 0, 0, Width, TimelineHeight);
				for (int sec = 0; sec * 100 <= m_TotalCentiseconds; sec++)
				{
					float x = sec * 100 * m_PixelsPerCentisecond;
					g.DrawLine(marker, x, TimelineHeight - 5, x, TimelineHeight);
					if (sec % labelSeconds == 0)
					{
						g.DrawString((sec / 60) + ":" + (sec % 60).ToString("00"), Font, text, x, 0);
					}
				}
				if (!String.IsNullOrEmpty(m_UserMessage))
				{
					// the message goes over the band, on the band's colour
					RectangleF box = new RectangleF(new PointF(Width / 3, 0), g.MeasureString(m_UserMessage, Font));
					g.FillRectangle(back, box);
					g.DrawString(m_UserMessage, Font, text, box.Location);
				}
			}
		}
	}
}
