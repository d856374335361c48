/*
 * Reads one track element's events, in file order, into two index-matched lists: an int array of
 * start, end and two intensities, and an effect string. It fills one intensity a centisecond on
 * demand. NeedsRecalc is set when the track is read and cleared by CalcIntensities, which rebuilds
 * Intensities from scratch each time.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZenriVel.PixelEditor.Core
{
	/// <summary>
	/// One track's events, each a start, an end, two intensities and an effect string.
	/// </summary>
	public class SeqEventCollectionBase
	{
		private readonly List<int[]> m_Events = new List<int[]>();
		private readonly List<string> m_Effects = new List<string>();
		private readonly int m_TotalCentiseconds;

		public SeqEventCollectionBase(XElement track, int totalCentiseconds)
		{
			m_TotalCentiseconds = totalCentiseconds;
			GridDisplayName = (string)track.Attribute("name");
			RowType = (string)track.Attribute("rowType");
			string prop = (string)track.Attribute("prop");
			PropOrGroup = (prop == null) ? null : new PropClass(prop);
			foreach (XElement ev in track.Elements("Event"))
			{
				// Casting a missing start, end or intensity attribute to int throws, which ends
				// the constructor; a missing effect becomes empty.
				m_Events.Add(new[] { (int)ev.Attribute("start"), (int)ev.Attribute("end"), (int)ev.Attribute("intensity1"), (int)ev.Attribute("intensity2") });
				m_Effects.Add((string)ev.Attribute("effect") ?? "");
			}
			NeedsRecalc = true;
		}

		public string GridDisplayName { get; private set; }
		public string RowType { get; private set; }
		public PropClass PropOrGroup { get; private set; }
		public bool NeedsRecalc { get; private set; }

		/// <summary>
		/// One intensity a centisecond over the sequence, once CalcIntensities has run.
		/// </summary>
		public int[] Intensities { get; private set; }

		/// <summary>
		/// The last event that starts at or before cs, else -1.
		/// </summary>
		public int FindEffectEventIndex(int cs)
		{
			// The search runs from the end, so it returns the latest-listed event that has
			// started, even one that has already ended.
			return m_Events.FindLastIndex(ev => ev[0] <= cs);
		}

		public void GetEvent(int i, out int start, out int end, out int intensity1, out int intensity2, out string effect)
		{
			start = m_Events[i][0];
			end = m_Events[i][1];
			intensity1 = m_Events[i][2];
			intensity2 = m_Events[i][3];
			effect = m_Effects[i];
		}

		public string EventDescription(string effect)
		{
			// Only the part before the first colon names the effect, so "Fade:x" gives "Fade".
			return String.IsNullOrEmpty(effect) ? "Intensity" : effect.Split(':')[0];
		}

		public void CalcIntensities()
		{
			int[] intensities = new int[m_TotalCentiseconds];
			foreach (int[] ev in m_Events)
			{
				// The range is clamped to the sequence, so event parts before 0 or past
				// TotalCentiseconds are skipped; an event whose end isn't after its start sets
				// nothing.
				for (int cs = Math.Max(0, ev[0]); cs < Math.Min(ev[1], m_TotalCentiseconds); cs++)
				{
					// This is a linear ramp in integer arithmetic: start 100, end 200 and
					// intensities 0 and 100 give 50 at cs 150. Where events overlap, a later event
					// overwrites an earlier one, and gaps stay 0.
					intensities[cs] = ev[2] + (ev[3] - ev[2]) * (cs - ev[0]) / (ev[1] - ev[0]);
				}
			}
			Intensities = intensities;
			NeedsRecalc = false;
		}
	}

	public class PropClass
	{
		public PropClass(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
