/*
 * Reads a sequence XML file into tracks, timing grids, prop views, an optional preview and a music
 * path, and answers lookups on them afterwards. Load must run before the lookups; it fills the
 * collections and reports failure as a message instead of throwing. FindTimingIndex,
 * StartCentisecond and EndCentisecond together map a time to a timing-grid cell and that cell back
 * to its bounds. Setting IntensityDataState raises IntensityDataStateChanged on every set, even
 * when the value is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace ZenriVel.PixelEditor.Core
{
	/// <summary>
	/// A sequence read from its XML file: tracks, timing grids, prop views, preview and music.
	/// Times are in centiseconds.
	/// </summary>
	public class SequenceClass
	{
		private readonly string m_Filename;
		/// <summary>
		/// One array of cell start centiseconds per grid, index-matched with TimingGridNames;
		/// FindTimingIndex needs each array in ascending order.
		/// </summary>
		private readonly List<int[]> m_TimingGrids = new List<int[]>();
		private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		private IntensityDataStateEnum m_IntensityDataState = IntensityDataStateEnum.OK;

		public event EventHandler IntensityDataStateChanged;
		public event Action<bool> UndoStackStatusChanged;
		public event Action<bool> RedoStackStatusChanged;
		public event EventHandler PropListUpdated;

		public SequenceClass(string filename)
		{
			m_Filename = filename;
			Tracks = new List<SeqEventCollectionBase>();
			TimingGridNames = new List<string>();
			PropViews = new PropViewCollection();
			// Load resets this to whether the waveformHeight attribute is absent.
			WaveformHeightUnassigned = true;
		}

		public bool IsLoaded { get; private set; }
		public PreviewClass Preview { get; private set; }
		public bool HasPreview { get { return Preview != null; } }
		public PropViewCollection PropViews { get; private set; }
		public string MusicFilename { get; private set; }
		public bool HasMusicFile { get { return !String.IsNullOrEmpty(MusicFilename); } }
		public int TotalCentiseconds { get; private set; }
		public List<SeqEventCollectionBase> Tracks { get; private set; }
		public int TrackCount { get { return Tracks.Count; } }
		public int WaveformHeight { get; private set; }
		public bool WaveformHeightUnassigned { get; private set; }
		public List<string> TimingGridNames { get; private set; }
		public CancellationToken CancellationToken { get { return m_Cancel.Token; } }

		public IntensityDataStateEnum IntensityDataState
		{
			get { return m_IntensityDataState; }
			set
			{
				m_IntensityDataState = value;
				IntensityDataStateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Reads the file and returns the warnings; IsLoaded tells whether it succeeded.
		/// </summary>
		public string Load()
		{
			// Any exception, such as a missing file or an absent required attribute, becomes a
			// returned message. IsLoaded stays false then, and whatever was read before the
			// failure stays in the collections.
			try
			{
				XElement root = XDocument.Load(m_Filename).Root;
				// A wrong root element returns a message without throwing and leaves IsLoaded
				// false.
				if (root.Name != "Sequence")
				{
					return "Not a sequence file: " + m_Filename;
				}
				TotalCentiseconds = (int)root.Attribute("totalCentiseconds");
				string music = (string)root.Attribute("musicFilename");
				if (!String.IsNullOrEmpty(music))
				{
					// The music name is resolved against the sequence file's folder; Path.Combine
					// keeps a rooted name as it is.
					MusicFilename = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(m_Filename)), music);
				}
				int? waveformHeight = (int?)root.Attribute("waveformHeight");
				WaveformHeightUnassigned = !waveformHeight.HasValue;
				WaveformHeight = waveformHeight.GetValueOrDefault();

				XElement preview = root.Element("Preview");
				if (preview != null)
				{
					List<Point> pixels = preview.Elements("Pixel").Select(p => new Point((int)p.Attribute("x"), (int)p.Attribute("y"))).ToList();
					Preview = new PreviewClass((string)preview.Attribute("name"), (int)preview.Attribute("width"), (int)preview.Attribute("height"), pixels);
				}
				foreach (XElement grid in root.Elements("TimingGrid"))
				{
					int? spacing = (int?)grid.Attribute("spacing");
					// A spacing gives evenly spaced starts covering the sequence: 250 centiseconds
					// with spacing 100 gives (250 + 99) / 100 = 3 cells, starting at 0, 100 and
					// 200. Otherwise the space-separated times attribute is parsed as given.
					int[] starts = spacing.HasValue
						? Enumerable.Range(0, (TotalCentiseconds + spacing.Value - 1) / spacing.Value).Select(i => i * spacing.Value).ToArray()
						: ((string)grid.Attribute("times")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
					TimingGridNames.Add((string)grid.Attribute("name"));
					m_TimingGrids.Add(starts);
				}
				foreach (XElement track in root.Elements("Track"))
				{
					Tracks.Add(new SeqEventCollectionBase(track, TotalCentiseconds));
				}
				foreach (XElement view in root.Elements("PropView"))
				{
					// Rows are separated by semicolons; a later view with the same name replaces
					// the earlier one.
					PropViews[(string)view.Attribute("name")] = ((string)view.Attribute("rows")).Split(';');
				}
				IsLoaded = true;
				return "";
			}
			catch (Exception ex)
			{
				return "Unable to load " + m_Filename + ": " + ex.Message;
			}
		}

		/// <summary>
		/// The index of the cell of the timing grid that holds cs: the last that starts at or
		/// before it.
		/// </summary>
		public int FindTimingIndex(int grid, int cs)
		{
			int i = Array.BinarySearch(m_TimingGrids[grid], cs);
			// A miss returns the complement of the insertion point, so one less is the cell
			// before: starts 0, 50, 100 and cs 70 give ~2, hence cell 1. A cs before the first
			// start gives -1.
			return (i >= 0) ? i : ~i - 1;
		}

		public int StartCentisecond(int grid, int i)
		{
			return m_TimingGrids[grid][i];
		}

		public int EndCentisecond(int grid, int i)
		{
			int[] starts = m_TimingGrids[grid];
			// The last cell ends at the end of the sequence.
			return (i + 1 < starts.Length) ? starts[i + 1] : TotalCentiseconds;
		}

		public List<SeqEventCollectionBase> TracksNeedingRecalc(bool all)
		{
			// Returns a new list on each call: every track when all is true, else only the tracks
			// still marked NeedsRecalc.
			return Tracks.Where(t => all || t.NeedsRecalc).ToList();
		}
	}

	/// <summary>
	/// The prop views by name, each the names of the rows it shows.
	/// </summary>
	public class PropViewCollection : Dictionary<string, string[]>
	{
		public string[] GetViewNames()
		{
			// The view names in the dictionary's enumeration order, copied to an array.
			return Keys.ToArray();
		}
	}
}
