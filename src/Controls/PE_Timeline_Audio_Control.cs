using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using NAudio.Wave;

namespace ZenriVel.PixelEditor.Controls
{
	/// <summary>
	/// The timeline of a sequence with music: the animation timeline with the audio's waveform
	/// drawn under its band.
	/// </summary>
	public class PE_Timeline_Audio_Control : PE_Timeline_Animation_Control
	{
		private float[] m_Peaks = new float[0];

		/// <summary>
		/// Reads the file into one peak a centisecond. Runs on a worker thread, so it touches
		/// no control; it throws on a file that it can't read.
		/// </summary>
		public override void LoadMediaFile(string filename)
		{
			using (AudioFileReader reader = new AudioFileReader(filename))
			{
				float[] buffer = new float[reader.WaveFormat.SampleRate * reader.WaveFormat.Channels / 100];
				List<float> peaks = new List<float>();
				int read;
				while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
				{
					float peak = 0;
					for (int i = 0; i < read; i++)
					{
						peak = Math.Max(peak, Math.Abs(buffer[i]));
					}
					peaks.Add(peak);
				}
				m_Peaks = peaks.ToArray();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int middle = TimelineHeight + WaveformHeight / 2;
			using (Pen wave = new Pen(WaveColor, WaveWidth))
			{
				for (int x = 0; x < Width; x++)
				{
					// the loudest of the centiseconds that fall on this pixel
					float peak = 0;
					for (int cs = Pixel2Centisecond(x); cs >= 0 && cs < m_Peaks.Length && cs * m_PixelsPerCentisecond < x + 1; cs++)
					{
						peak = Math.Max(peak, m_Peaks[cs]);
					}
					int half = (int)(peak * WaveformHeight / 2);
					e.Graphics.DrawLine(wave, x, middle - half, x, middle + half);
				}
			}
		}
	}
}
