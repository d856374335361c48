/*
 * UI tests that build the real window through Program.CreateWindow, pump its message loop and
 * reach private fields and handlers by reflection. They check what Init shows, wheel scrolling,
 * how stop, grid changes and sequence events update the tab, and the grid tooltip. They also cover
 * registry fallbacks, the audio timeline and preview scaling. Each test may leave a window in
 * m_Window, which Dispose closes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.Win32;
using NAudio.Wave;
using OpenTK;
using Xunit;

using ZenriVel.DotNetShared;
using ZenriVel.PixelEditor.Controls;
using ZenriVel.PixelEditor.Core;

namespace ZenriVel.PixelEditor.Tests
{
	/// <summary>
	/// xUnit creates a new instance for every test and disposes it afterwards, so each test's
	/// window is closed.
	/// </summary>
	public class TabTests : IDisposable
	{
		private Form m_Window;

		public void Dispose()
		{
			m_Window?.Dispose();
		}

		/// <summary>
		/// Field and Call search the runtime type only, so private members declared on a base class
		/// are not found.
		/// </summary>
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, Private).GetValue(owner);
		}

		private static object Call(object owner, string name, params object[] args)
		{
			// Exceptions thrown by the invoked method arrive wrapped in TargetInvocationException.
			return owner.GetType().GetMethod(name, Private).Invoke(owner, args);
		}

		/// <summary>
		/// The window of the start, shown, with the loop run until Init and the intensities are done.
		/// </summary>
		private PE_SequenceTab_Control Open(string xml)
		{
			// Gives the test thread a WinForms synchronization context, so work posted back to the
			// UI has a target; the DoEvents loop below runs it.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			m_Window = Program.CreateWindow(SequenceTests.Write(xml));
			// Showing raises Shown, which CreateWindow wires to tab.Init.
			m_Window.Show();
			PE_SequenceTab_Control tab = (PE_SequenceTab_Control)m_Window.Controls[0];
			// Pumps messages up to 500 times at 10 ms, about five seconds, until the props button
			// is enabled and intensities are OK; only the button is asserted.
			for (int i = 0; i < 500 && !(tab.buttonProps.Enabled && Field<SequenceClass>(tab, "m_seq").IntensityDataState == IntensityDataStateEnum.OK); i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(tab.buttonProps.Enabled);
			return tab;
		}

		[Fact]
		public void InitShowsTheSequenceAndPropViewsFilterTheRows()
		{
			PE_SequenceTab_Control tab = Open(SequenceTests.Xml);
			ToolStripComboBox grids = Field<ToolStripComboBox>(tab, "toolStripComboBoxTimingGrid");
			Assert.Equal(new object[] { "Fixed 3.00", "Beats" }, grids.Items.Cast<object>());
			Assert.Equal(0, grids.SelectedIndex);
			Assert.Equal("No Preview Selected", Field<ToolStripSplitButton>(tab, "toolStripSplitButtonPreviewName").Text);
			Assert.Equal("Intensity data: OK", Field<ToolStripPictureBox>(tab, "toolStripPictureBoxPreviewCalc").ToolTipText);
			Assert.False(Field<ToolStripButton>(tab, "toolStripButtonPlayAll").Enabled);

			ListBox rows = Field<ListBox>(tab, "ListBoxProps");
			ToolStripComboBox views = Field<ToolStripComboBox>(tab, "toolStripComboBoxPropView");
			// All three tracks are listed, including the group; the Arches view keeps only its two
			// named rows, and the manual entry restores all three.
			Assert.Equal(3, rows.Items.Count);
			views.SelectedItem = "Arches";
			Assert.Equal(new[] { "Arch 1", "Arch 2" }, rows.Items.Cast<SeqEventCollectionBase>().Select(t => t.GridDisplayName));
			views.SelectedItem = "<manually select>";
			Assert.Equal(3, rows.Items.Count);
		}

		[Fact]
		public void TheWheelScrollsTheRowsWithinRange()
		{
			// Sixty rows make the list longer than the view, so the scroll bar has room to move.
			string tracks = String.Concat(Enumerable.Range(0, 60).Select(i => "<Track name='Row " + i + "' rowType='Channel' />"));
			PE_SequenceTab_Control tab = Open("<Sequence totalCentiseconds='500'>" + tracks + "</Sequence>");
			ListBox rows = Field<ListBox>(tab, "ListBoxProps");
			VScrollBar bar = Field<VScrollBar>(tab, "vScrollBar1");
			// Calls the private wheel handler directly with the list as sender; -120 is one notch
			// down.
			Action<int> wheel = delta => Call(tab, "ListBoxProps_MouseWheel", rows, new MouseEventArgs(MouseButtons.None, 0, 5, 5, delta));
			wheel(-120);
			// One notch moves one row; 480 up, four notches, clamps at 0; 100 notches down clamp
			// at 60 - LargeChange, and TopIndex follows the bar.
			Assert.Equal(1, bar.Value);
			Assert.Equal(1, rows.TopIndex);
			wheel(480);
			Assert.Equal(0, bar.Value);
			wheel(-120 * 100);
			Assert.Equal(60 - bar.LargeChange, bar.Value);
			Assert.Equal(bar.Value, rows.TopIndex);
		}

		[Fact]
		public void StopGridChangeAndSequenceEventsUpdateTheTab()
		{
			PE_SequenceTab_Control tab = Open(SequenceTests.Xml);
			// Sets a real playback start marker; Stop must reset it to (-1, -1).
			typeof(PE_SequenceTab_Control).GetField("m_PlaybackMarkerStart", Private).SetValue(tab, new Point(5, 5));
			Field<ToolStripButton>(tab, "toolStripButtonStop").PerformClick();
			Assert.Equal(new Point(-1, -1), Field<Point>(tab, "m_PlaybackMarkerStart"));

			// A selection start of 5 must be cleared to -1 by switching the timing grid.
			typeof(PE_SequenceTab_Control).GetField("m_selectStartTime", Private).SetValue(tab, 5);
			Field<ToolStripComboBox>(tab, "toolStripComboBoxTimingGrid").SelectedIndex = 1;
			Assert.Equal(-1, Field<int>(tab, "m_selectStartTime"));

			SequenceClass seq = Field<SequenceClass>(tab, "m_seq");
			// Invokes the delegate in the event's backing field, as the sequence would raise it;
			// true must enable both the toolbar and menu undo items.
			Field<Action<bool>>(seq, "UndoStackStatusChanged")(true);
			Assert.True(Field<ToolStripButton>(tab, "toolStripButtonUndo").Enabled);
			Assert.True(Field<ToolStripMenuItem>(tab, "toolStripMenuItemUndo").Enabled);
			// After the list is emptied, PropListUpdated must refill all three tracks.
			Field<ListBox>(tab, "ListBoxProps").Items.Clear();
			Field<EventHandler>(seq, "PropListUpdated")(seq, EventArgs.Empty);
			Assert.Equal(3, Field<ListBox>(tab, "ListBoxProps").Items.Count);

			// a restart from the UI continuation still calculates on the pool, with the loop not run
			SeqEventCollectionBase track = seq.Tracks[0];
			typeof(SeqEventCollectionBase).GetProperty("NeedsRecalc").SetValue(track, true);
			new Task(() => Call(tab, "BackgroundCalcIntensities")).RunSynchronously(TaskScheduler.FromCurrentSynchronizationContext());
			// Waits up to three seconds without DoEvents, so the flag can clear only if the
			// calculation ran off the UI thread.
			for (int i = 0; i < 300 && track.NeedsRecalc; i++)
			{
				Thread.Sleep(10);
			}
			Assert.False(track.NeedsRecalc);
		}

		[Fact]
		public void TheGridTipDescribesTheEventUnderTheCursor()
		{
			// Stores a favourite under the current user with the same effect text as event 1, so
			// the tip shows "Fav: Sparkle"; the value stays after the test.
			using (RegistryKey favourites = Registry.CurrentUser.CreateSubKey(LORRegistry.SEEffectFavoritesKeyName()))
			{
				favourites.SetValue("Sparkle", "Twinkle:speed=3");
			}
			PE_SequenceTab_Control tab = Open(SequenceTests.Xml);
			Field<ListBox>(tab, "ListBoxProps").SelectedIndex = 0;
			PE_Timeline_Animation_Control timeline = Field<PE_Timeline_Animation_Control>(tab, "timelineControl");
			// The first pixel at or after 200 centiseconds falls inside event 1 (150 to 300) and
			// grid cell 0 (0 to 300).
			int x = Enumerable.Range(0, 1000).First(px => timeline.Pixel2Centisecond(px) >= 200);
			Cursor.Position = Field<GLControl>(tab, "glControlGrid").PointToScreen(new Point(x, 10));
			Call(tab, "updateGridTip");
			FormSequenceGridTip tip = Field<FormSequenceGridTip>(tab, "m_TooltipForm");
			// Times print as m:ss.cc, so 150 to 300 centiseconds reads 0:01.50 - 0:03.00.
			Assert.Equal(new[] { "Prop:", "Arch 1", "0:00.00 - 0:03.00", "0:01.50 - 0:03.00", "Fav: Sparkle", "Fade down from 80% to 20%" },
				new[] { tip.RowType, tip.RowName, tip.GridTime, tip.EffectTime, tip.EffectType, tip.EffectIntensity });
			// A name with no stored favourite gives null.
			Assert.Null(new FormEffectGenerator().GetFavName("Chase"));
		}

		[Fact]
		public void RegistryGettersFallBackToTheirDefaults()
		{
			// Uses its own key beside the tooltip key, deleted first; false means no error if it
			// is absent.
			string key = LORRegistry.SETooltipsKeyName() + "Test";
			Registry.CurrentUser.DeleteSubKeyTree(key, false);
			using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(key))
			{
				regKey.SetValue("Enabled", 0);
				regKey.SetValue("OpenCentiseconds", "soon");
			}
			// A stored 0 reads false over the default true; the unparsable "soon" falls back to
			// 80, and a missing value to 300.
			Assert.False(LORRegistry.GetBooleanValue(key, "Enabled", true));
			Assert.Equal(80, LORRegistry.GetIntegerValue(key, "OpenCentiseconds", 80));
			Assert.Equal(300, LORRegistry.GetIntegerValue(key, "CloseCentiseconds", 300));
		}

		[Fact]
		public void TimelineFitsTheLengthAndReadsAudio()
		{
			PE_Timeline_Audio_Control timeline = new PE_Timeline_Audio_Control { Width = 500 };
			timeline.InitTimeline(1000);
			timeline.FitToScreen();
			// After fitting, 1000 centiseconds span 500 pixels at 2 per pixel, so 250 gives 500
			// and 499 gives 998; pixels outside the width give -1.
			Assert.Equal(new[] { 0, 500, 998, -1, -1 }, new[] { 0, 250, 499, 500, -3 }.Select(timeline.Pixel2Centisecond));

			string wav = System.IO.Path.GetTempFileName() + ".wav";
			// Mono 16-bit audio at 8000 Hz: 4000 samples last 0.5 s, or 50 centiseconds, giving
			// one peak per 80 samples; the larger magnitude, 0.5, is the peak within 16-bit
			// rounding.
			using (WaveFileWriter writer = new WaveFileWriter(wav, new WaveFormat(8000, 16, 1)))
			{
				for (int i = 0; i < 4000; i++)
				{
					writer.WriteSample((i % 2 == 0) ? 0.5f : -0.25f);
				}
			}
			timeline.LoadMediaFile(wav);
			float[] peaks = Field<float[]>(timeline, "m_Peaks");
			Assert.Equal(50, peaks.Length);
			Assert.InRange(peaks[49], 0.49f, 0.51f);
			Assert.ThrowsAny<Exception>(() => timeline.LoadMediaFile(SequenceTests.Write("not audio")));
		}

		[Fact]
		public void UpdateVBOScalesThePreviewToTheWindow()
		{
			// The window is never shown, so Init does not run; the sequence is loaded directly,
			// and the 100 by 50 preview drawn into 200 by 100 doubles the pixel (10, 20) to (20,
			// 40).
			m_Window = Program.CreateWindow(SequenceTests.Write("<Sequence totalCentiseconds='100'><Preview name='Yard' width='100' height='50'><Pixel x='10' y='20' /></Preview></Sequence>"));
			PE_SequenceTab_Control tab = (PE_SequenceTab_Control)m_Window.Controls[0];
			SequenceClass seq = Field<SequenceClass>(tab, "m_seq");
			seq.Load();
			Call(tab, "UpdateVBO", 200, 100);
			Assert.Equal(new[] { 20f, 40f }, seq.Preview.vbo.Vertices);
		}
	}
}
