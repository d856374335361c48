/*
 * Tests the sequence model by writing XML to a temporary file, loading it and checking timing-grid
 * cells, event lookup, failed loads and linear intensity fades.
 */
using System.IO;
using System.Linq;

using Xunit;

using ZenriVel.PixelEditor.Core;

namespace ZenriVel.PixelEditor.Tests
{
	public class SequenceTests
	{
		/// <summary>
		/// Shared 1000-centisecond sequence: a fixed 300-centisecond grid, a grid of explicit beat
		/// times, two prop tracks, one group and a prop view naming both arches; TabTests reuse it.
		/// </summary>
		internal const string Xml = @"<Sequence totalCentiseconds=""1000"">
  <TimingGrid name=""Fixed 3.00"" spacing=""300"" />
  <TimingGrid name=""Beats"" times=""0 45 90 160"" />
  <Track name=""Arch 1"" rowType=""Prop"" prop=""Arch 1"">
    <Event start=""0"" end=""100"" intensity1=""0"" intensity2=""100"" effect="""" />
    <Event start=""150"" end=""300"" intensity1=""80"" intensity2=""20"" effect=""Twinkle:speed=3"" />
  </Track>
  <Track name=""Arch 2"" rowType=""Prop"" />
  <Track name=""Tree"" rowType=""Group"" />
  <PropView name=""Arches"" rows=""Arch 1;Arch 2"" />
</Sequence>";

		/// <summary>
		/// Writes the text to a new temporary file and returns its path, so each load reads its own
		/// file; TabTests use it too.
		/// </summary>
		internal static string Write(string xml)
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, xml);
			return file;
		}

		private static SequenceClass Load(string xml)
		{
			SequenceClass seq = new SequenceClass(Write(xml));
			// A successful load returns no message; failures return text naming the file, as the
			// missing-file test checks.
			Assert.Equal("", seq.Load());
			return seq;
		}

		[Fact]
		public void TimingGridsFindTheCellOfATime()
		{
			SequenceClass seq = Load(Xml);
			// With spacing 300, 450 falls in cell 1 (300 to 600); 999 falls in cell 3, whose end
			// is cut to the sequence length 1000 rather than 1200.
			Assert.Equal(1, seq.FindTimingIndex(0, 450));
			Assert.Equal(300, seq.StartCentisecond(0, 1));
			Assert.Equal(600, seq.EndCentisecond(0, 1));
			Assert.Equal(3, seq.FindTimingIndex(0, 999));
			Assert.Equal(1000, seq.EndCentisecond(0, 3));
			// Beat times 0 45 90 160: 90 starts cell 2, which ends at 160; 500 is past the last
			// time, so it lands in cell 3, which runs to the sequence end.
			Assert.Equal(2, seq.FindTimingIndex(1, 90));
			Assert.Equal(160, seq.EndCentisecond(1, 2));
			Assert.Equal(3, seq.FindTimingIndex(1, 500));
			Assert.Equal(1000, seq.EndCentisecond(1, 3));
		}

		[Fact]
		public void EventsAreFoundByTheLastStartAtOrBeforeATime()
		{
			SequenceClass seq = Load(Xml);
			SeqEventCollectionBase track = seq.Tracks[0];
			// 120 lies after event 0 ends at 100 but still gives index 0, since lookup takes the
			// last start at or before the time; a track with no events gives -1.
			Assert.Equal(0, track.FindEffectEventIndex(120));
			Assert.Equal(1, track.FindEffectEventIndex(150));
			Assert.Equal(-1, seq.Tracks[1].FindEffectEventIndex(150));
			int start, end, intensity1, intensity2;
			string effect;
			track.GetEvent(1, out start, out end, out intensity1, out intensity2, out effect);
			Assert.Equal(new[] { 150, 300, 80, 20 }, new[] { start, end, intensity1, intensity2 });
			// The description is the effect text before the colon; an empty effect reads as plain
			// intensity.
			Assert.Equal("Twinkle", track.EventDescription(effect));
			Assert.Equal("Intensity", track.EventDescription(""));
			Assert.Equal("Arch 1", track.PropOrGroup.Name);
			Assert.Null(seq.Tracks[1].PropOrGroup);
		}

		[Fact]
		public void AMissingOrForeignFileIsNotLoaded()
		{
			foreach (string file in new[] { "/no/such/sequence.xml", Write("<Show />") })
			{
				SequenceClass seq = new SequenceClass(file);
				Assert.Contains(file, seq.Load());
				Assert.False(seq.IsLoaded);
			}
		}

		[Fact]
		public void CalcIntensitiesFadesLinearly()
		{
			SeqEventCollectionBase track = Load(Xml).Tracks[0];
			Assert.True(track.NeedsRecalc);
			track.CalcIntensities();
			Assert.False(track.NeedsRecalc);
			Assert.Equal(1000, track.Intensities.Length);
			// Event 0 ramps 0 to 100 over 100 centiseconds, so 50 gives 50 and 99 gives 99; the
			// gap at 120 is 0; event 1 goes 80 to 20 over 150, so 225 gives 80 - 60 * 75 / 150 =
			// 50, and its end 300 is already 0.
			Assert.Equal(new[] { 0, 50, 99, 0, 80, 50, 0 }, new[] { 0, 50, 99, 120, 150, 225, 300 }.Select(cs => track.Intensities[cs]));
		}
	}
}
