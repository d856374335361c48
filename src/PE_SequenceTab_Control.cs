/*
 * Hosts the editing grid for one sequence: the constructor only stores the sequence, the effect
 * and playback dialogs and the two GL controls, and Init must then be called to load the sequence,
 * build the timeline and hook up the sequence's events. Init loads the file through a modal wait
 * dialog, chooses an audio or animation timeline, and starts an audio load on a BackgroundWorker
 * when there is a music file. Effect intensities are recalculated in rounds: each track that needs
 * it runs on a thread-pool task, and a continuation on the UI thread checks again until nothing is
 * left. While that runs, the sequence's IntensityDataState is WORKING, which keeps a second round
 * from starting. A separate tooltip form is driven by timerGridTip, which counts ticks while the
 * mouse stays over the grid and then shows timing and effect details for the selected row.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using OpenTK;
using OpenTK.Graphics.OpenGL;

using ZenriVel.DotNetShared;

using ZenriVel.PixelEditor.Core;
using ZenriVel.PixelEditor.Controls;
using System.Linq;

#endregion

namespace ZenriVel.PixelEditor
{
	public partial class PE_SequenceTab_Control : UserControl
	{
		#region Fields

		private SequenceClass m_seq;

		private FormEffectGenerator m_EffectDialog;
		private FormPreviewPlay m_PlaybackDialog;
		private GLControl m_glLeft;
		private GLControl m_glRight;
		private bool glLoaded = false;

		/// <summary>
		/// Created only when the sequence has a music file; Init checks whether it is null to
		/// decide whether to start the intensity calculation now or leave it to the audio-load
		/// completion handler.
		/// </summary>
		private BackgroundWorker bwAudio;
		/// <summary>
		/// Restarted when Init begins and stopped once the timeline has been fitted, which happens
		/// either right away for sequences without audio or after the audio has loaded.
		/// </summary>
		private Stopwatch stopwatch = new Stopwatch();

		private bool _draggingSelection;
		private bool m_selectFreeform;
		private Point mousePos;
		private IPropPlayback m_LastPlayItem;
		private PlayStateEnum m_LastPlayState;
		private int m_TickIncrement;
		private int m_CurrentTick;
		private int m_EndTick;
		private PlayStateEnum _playState;

		/// <summary>
		/// -1 means no timing-mark drag is in progress and, in the fields that follow, no selection
		/// bound is set.
		/// </summary>
		private int m_TimingMarkDragStart = -1;
		private int m_selectStartPropIdx = -1;
		private int m_selectEndPropIdx = -1;
		private int m_selectStartTime = -1;
		private int m_selectEndTime = -1;
		private object playstateLock = new object();
		private List<VisualEffectsMenuItem> visualEffectsMenu = new List<VisualEffectsMenuItem>();
		private Point m_PlaybackMarkerStart = InvalidPlaybackMarker;
		private Point m_PlaybackMarkerEnd = InvalidPlaybackMarker;

		#endregion

		#region Designer Fields

		private IContainer components;
		private TableLayoutPanel tableLayoutPanelOuter;
		private SplitContainer splitContainer1;
		private TableLayoutPanel tableLayoutPanelLeft;
		private TableLayoutPanel tableLayoutPanelRight;
		private VScrollBar vScrollBar1;
		private HScrollBar hScrollBar1;
		public Button buttonProps;
		private PE_ListBox_NoScroll ListBoxProps;
		private GLControl glControlGrid;
		private ToolTip toolTip1;
		private ToolStrip toolStripSelectMode;
		private ToolStripRadioButton toolStripRadioButtonSelect;
		private ToolStripRadioButton toolStripRadioButtonOn;
		private ToolStripRadioButton toolStripRadioButtonOff;
		private ToolStripRadioButton toolStripRadioButtonFadeUp;
		private ToolStripRadioButton toolStripRadioButtonFadeDown;
		private ToolStrip toolStrip2;
		private ToolStripButton cutToolStripButton;
		private ToolStripButton copyToolStripButton;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton toolStripButtonUndo;
		private ToolStripButton toolStripButtonRedo;
		private ToolStripButton helpToolStripButton;
		private FontDialog fontDialog1;
		private ContextMenuStrip contextMenuStripGrid;
		private ToolStripMenuItem toolStripMenuItemFadeDown;
		private ToolStripMenuItem toolStripMenuItemFadeUp;
		private ToolStripMenuItem toolStripMenuItemOn;
		private ToolStripMenuItem toolStripMenuItemOff;
		private ToolStripMenuItem toolStripMenuItemUndo;
		private ToolStripMenuItem toolStripMenuItemRedo;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem toolStripMenuItemCut;
		private ToolStripMenuItem toolStripMenuItemCopy;
		private ToolStripMenuItem toolStripMenuItemPaste;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripSplitButton toolStripSplitButtonPaste;
		private ToolStripMenuItem toolStripMenuItemPasteByCell;
		private ToolStripMenuItem toolStripMenuItemPasteByTime;
		private ToolStripMenuItem toolStripMenuItemStretchToFit;
		private ToolStripMenuItem toolStripMenuItemRepeatToFit;
		private ContextMenuStrip contextMenuStripProps;
		private ToolStripMenuItem playVisibleToolStripMenuItem;
		private ToolStripMenuItem playFullToolStripMenuItem;
		private ToolStripMenuItem playToHereToolStripMenuItem;
		private ToolStripMenuItem playToEndToolStripMenuItem;
		private ToolStripMenuItem stopToolStripMenuItem;
		private ToolStripMenuItem modifyToolStripMenuItem;
		private System.Windows.Forms.Timer timerDrag;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem selectToolStripMenuItem;
		private ToolStripMenuItem rowToolStripMenuItem;
		private ToolStripMenuItem columnToolStripMenuItem;
		private ToolStripMenuItem allToolStripMenuItem;
		private ToolStripMenuItem timingMarkToolStripMenuItem;
		private ToolStripMenuItem addToolStripMenuItem;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private ToolStripMenuItem effectToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem lockTimingsToolStripMenuItem;
		private ToolStripMenuItem dragEventsWithTimingsToolStripMenuItem;
		private TableLayoutPanel tableLayoutPanelToolStrips;
		private ToolStrip toolStripPropView;
		private ToolStripDropDownButton toolStripDropDownButtonPropView;
		private ToolStripMenuItem addViewToolStripMenuItem;
		private ToolStripMenuItem updateViewToolStripMenuItem;
		private ToolStripMenuItem deleteViewToolStripMenuItem;
		private ToolStripComboBox toolStripComboBoxPropView;
		private ToolStrip toolStripTimingGrid;
		private ToolStripComboBox toolStripComboBoxTimingGrid;
		private ToolStrip toolStripPreview;
		private ToolStripPictureBox toolStripPictureBoxPreviewCalc;
		private ToolStripSplitButton toolStripSplitButtonPreviewName;
		private ToolStrip toolStripPlayButtons;
		private ToolStrip toolStripEffectButton;
		private ToolStrip toolStripEffectDescription;
		private ToolStripButton toolStripButtonPlayAll;
		private ToolStripButton toolStripButtonEffectGen;
		private ToolStripLabel toolStripLabelEffectDescription;
		private ToolStripButton toolStripButtonPlayFromHere;
		private ToolStripButton toolStripButtonPlayToHere;
		private ToolStripButton toolStripButtonPlayVisible;
		private ToolStripButton toolStripButtonPause;
		private ToolStripButton toolStripButtonStop;
		private ToolStripMenuItem previewDesignToolStripMenuItem;
		private ToolStripMenuItem assignPreviewToolStripMenuItem;
		private ToolStripDropDownButton toolStripDropDownButtonTimingGrid;
		private ToolStripMenuItem lockTimingsToolStripMenuItem1;
		private ToolStripMenuItem dragEventsWithTimingsToolStripMenuItem1;
		private ToolStripMenuItem backgroundImageToolStripMenuItem;
		private ToolStripMenuItem toolStripMenuItem10Pct;
		private ToolStripMenuItem toolStripMenuItem20Pct;
		private ToolStripMenuItem toolStripMenuItem30Pct;
		private ToolStripMenuItem toolStripMenuItem40Pct;
		private ToolStripMenuItem toolStripMenuItem50Pct;
		private ToolStripMenuItem toolStripMenuItem60Pct;
		private ToolStripMenuItem toolStripMenuItem70Pct;
		private ToolStripMenuItem toolStripMenuItem80Pct;
		private ToolStripMenuItem toolStripMenuItem90Pct;
		private ToolStripMenuItem toolStripMenuItem100Pct;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripButton toolStripButtonZoomOut;
		private ToolStripButton toolStripButtonZoomIn;
		private ToolStripMenuItem previewInformationToolStripMenuItem;
		private ToolStripMenuItem fileReferencesToolStripMenuItem;
		private System.Windows.Forms.Timer timerGridTip;

		#endregion

		/// <summary>
		/// Readonly fixes only the list reference; its contents can still be changed.
		/// </summary>
		private readonly List<SeqEventCollectionBase> m_GridProps = new List<SeqEventCollectionBase>();
		private readonly Color TimingMarkColor = Color.FromArgb(129, 129, 129);
		private readonly rgbEffectsMixClass m_CurrentEffect = new rgbEffectsMixClass();

		private PE_Timeline_Animation_Control timelineControl;
		private string m_CurrentEffectString;

		/// <summary>
		/// Stays 0 until Init copies it from OpenGLUtils, so before then the scaling helpers below
		/// return 0 for every input.
		/// </summary>
		protected float m_PixelScalingFactor;

		/// <summary>
		/// Added as combo entry 0 in the constructor; Init appends the sequence's saved view names
		/// after it.
		/// </summary>
		private const string DefaultPropViewName = "<manually select>";
		private const int vScrollMultiplier = 16;
		private const int GroupMarkerWidth = 11;



		/// <summary>
		/// The prop-view combo gets index 0 before its handler is attached, so this first selection
		/// does not run comboBoxPropViews_SelectedIndexChanged.
		/// </summary>
		public PE_SequenceTab_Control(SequenceClass newSeq, FormEffectGenerator effectDialog, FormPreviewPlay playbackForm, GLControl glLeft, GLControl glRight)
		{
			InitializeComponent();

			m_seq = newSeq;
			m_EffectDialog = effectDialog;
			m_PlaybackDialog = playbackForm;

			m_glLeft = glLeft;
			m_glRight = glRight;

			this.PlayItem = null;
			this.DraggingTimingMark = false;
			this.PlaybackMarkerColor = Color.Red;

			toolStripComboBoxPropView.Items.Add(DefaultPropViewName);
			toolStripComboBoxPropView.SelectedIndex = 0;
			toolStripComboBoxPropView.SelectedIndexChanged += comboBoxPropViews_SelectedIndexChanged;

			toolStripComboBoxTimingGrid.SelectedIndexChanged += comboBoxTimingGrid_SelectedIndexChanged;

			((Control)ListBoxProps).MouseWheel += ListBoxProps_MouseWheel;
		}

		/// <summary>
		/// Win32 import that returns the handle of the window currently in the foreground.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();

		/// <summary>
		/// A mouse wheel over the prop list goes through the same HandleMouseWheel path as the rest
		/// of the control.
		/// </summary>
		private void ListBoxProps_MouseWheel(object sender, MouseEventArgs e)
		{
			HandleMouseWheel(e);
		}

		/// <summary>
		/// With no preview or an unnamed one, a red warning is shown; otherwise the colour is reset
		/// to the control's ForeColor so the red does not stay after a preview is assigned.
		/// </summary>
		private void UpdatePreviewName()
		{
			if ((m_seq.Preview == null) || String.IsNullOrEmpty(m_seq.Preview.Name))
			{
				toolStripSplitButtonPreviewName.ForeColor = Color.Red;
				toolStripSplitButtonPreviewName.Text = "No Preview Selected";
			}
			else
			{
				toolStripSplitButtonPreviewName.ForeColor = ForeColor;
				toolStripSplitButtonPreviewName.Text = m_seq.Preview.Name;
			}
		}

		/// <summary>
		/// Attached only at the end of Init; it reloads the rows, refreshes the preview label and
		/// then recalculates any tracks that need it.
		/// </summary>
		void m_seq_PropListUpdated(object sender, EventArgs e)
		{
			LoadGridProps();
			UpdatePreviewName();
			BackgroundCalcIntensities();
		}

		private void buttonStop_Click(object sender, EventArgs e)
		{
			StopPlayback();
		}

		/// <summary>
		/// Any selection made against the previous timing grid is dropped instead of being carried
		/// over to the new one.
		/// </summary>
		void comboBoxTimingGrid_SelectedIndexChanged(object sender, EventArgs e)
		{
			ClearSelection();
			glControlGrid.Invalidate();
		}

		/// <summary>
		/// The int cast truncates toward zero; for example, 7 at a factor of 1.25 gives 8.75, which
		/// becomes 8.
		/// </summary>
		private int ApplyPixelScalingFactor(int pt)
		{
			return (int)(pt * m_PixelScalingFactor);
		}

		protected Point ScaledScreenPoint(Point unscaledPoint)
		{
			return new Point(ApplyPixelScalingFactor(unscaledPoint.X),
				ApplyPixelScalingFactor(unscaledPoint.Y));
		}

		/// <summary>
		/// Each component is scaled and truncated on its own, so the scaled right edge can differ
		/// by a pixel from the scaled X plus the scaled width.
		/// </summary>
		protected Rectangle ScaledScreenRectangle(Rectangle unscaledRectangle)
		{
			return new Rectangle(ApplyPixelScalingFactor(unscaledRectangle.X),
				ApplyPixelScalingFactor(unscaledRectangle.Y),
				ApplyPixelScalingFactor(unscaledRectangle.Width),
				ApplyPixelScalingFactor(unscaledRectangle.Height));
		}

		/// <summary>
		/// Defaults apply when the registry has no value; OpenTicks is the number of timer ticks of
		/// rest before the tip opens, Count counts those ticks, and VisbleMSec counts down the open
		/// time when CloseByTime is set.
		/// </summary>
		bool m_TooltipsEnabled = true;
		int m_TooltipsOpenTicks = 8;
		bool m_TooltipsCloseOnMouseover = true;
		bool m_TooltipsCloseByTime = false;
		int m_TooltipsCloseCSec = 300;
		int m_TooltipsCount = 0;
		int m_TooltipsVisbleMSec = 0;

		FormSequenceGridTip m_TooltipForm = new FormSequenceGridTip();

		void ReadTooltipSettings()
		{
			string key = LORRegistry.SETooltipsKeyName();
			m_TooltipsEnabled = LORRegistry.GetBooleanValue(key, "Enabled", m_TooltipsEnabled);
			// The open delay falls back to a literal 80 rather than to the field; with a timer
			// interval of 100 the formula below gives 80 * 100 / 1000 = 8 ticks.
			int openCsec = LORRegistry.GetIntegerValue(key, "OpenCentiseconds", 80);
			// Set ticks based on csec value then adjust for timer interval (if user tweaks registry). 
			// Use 2 ticks as minimum to avoid tooltip flickering when the user moves the mouse.
			m_TooltipsOpenTicks = Math.Max(2, openCsec * timerGridTip.Interval / 1000);
			m_TooltipsCloseOnMouseover = LORRegistry.GetBooleanValue(key, "CloseOnMouseover", m_TooltipsCloseOnMouseover);
			m_TooltipsCloseByTime = LORRegistry.GetBooleanValue(key, "CloseByTime", m_TooltipsCloseByTime);
			m_TooltipsCloseCSec = LORRegistry.GetIntegerValue(key, "CloseCentiseconds", m_TooltipsCloseCSec);
			// The form starts hidden and with manual placement, so timerGridTip_Tick can put it at
			// an offset from the cursor.
			m_TooltipForm.Visible = false;
			m_TooltipForm.StartPosition = FormStartPosition.Manual;
		}

		private Point lastTipPosition = new Point(0, 0);

		/// <summary>
		/// Splits centiseconds into minutes, seconds and hundredths; for example, 12345 gives t =
		/// 123 with csec = 45, then m = 2 with sec = 3, so the result is "2:03.45". Minutes are not
		/// padded and never roll over into hours.
		/// </summary>
		string FormatCSec(int totalCSec)
		{
			int csec, sec, min;
			int t = Math.DivRem(totalCSec, 100, out csec);
			int m = Math.DivRem(t, 60, out sec);
			return m.ToString() + ":" + sec.ToString("00") + "." + csec.ToString("00");
		}

		/// <summary>
		/// Work is done only when the cursor has moved since the last update. The row details come
		/// from the list's selected item, while the time comes from the cursor's X position on the
		/// grid, which finds the timing division and any effect event at that moment.
		/// </summary>
		void updateGridTip()
		{
			try
			{
				if (Cursor.Position != lastTipPosition)
				{
					// With no row selected, the tip is hidden and not filled in.
					SeqEventCollectionBase tr = ListBoxProps.SelectedItem as SeqEventCollectionBase;
					if (tr == null)
					{
						HideTooltip();
					}
					else
					{
						m_TooltipForm.RowType = tr.RowType + ":";
						m_TooltipForm.RowName = (tr.PropOrGroup == null) ? tr.GridDisplayName : tr.PropOrGroup.Name;
						Point mouseGridLocation = glControlGrid.PointToClient(Cursor.Position);
						// A negative value means the cursor is outside the timeline, and the time
						// and effect fields then keep their previous values.
						int csPos = timelineControl.Pixel2Centisecond(mouseGridLocation.X);
						int timingGridIndex = toolStripComboBoxTimingGrid.SelectedIndex;
						if (csPos >= 0)
						{
							// update timing div
							int ti = m_seq.FindTimingIndex(timingGridIndex, csPos);
							int tStart = m_seq.StartCentisecond(timingGridIndex, ti);
							int tEnd = m_seq.EndCentisecond(timingGridIndex, ti);
							m_TooltipForm.GridTime = FormatCSec(tStart) + " - " + FormatCSec(tEnd);

							// update effect info if there is one
							int e = tr.FindEffectEventIndex(csPos);
							if (e >= 0)
							{
								int eStart, eEnd, eIntensity1, eIntensity2;
								string effectString;
								tr.GetEvent(e, out eStart, out eEnd, out eIntensity1, out eIntensity2, out effectString);
								// Shows the event only when it overlaps the division; with a
								// division of 100-150, an event from 140 to 200 overlaps, but one
								// starting at 150 fails 150 < 150 and is shown as n/a.
								if (eStart < tEnd && eEnd > tStart)
								{
									m_TooltipForm.EffectTime = FormatCSec(eStart) + " - " + FormatCSec(eEnd);
									string favName = m_EffectDialog.GetFavName(effectString);
									m_TooltipForm.EffectType = (String.IsNullOrEmpty(favName)) ? tr.EventDescription(effectString) : "Fav: " + favName;
									// Unequal intensities are described as fades; equal ones are
									// shown as on at 100, off at 0, and as a plain percentage
									// otherwise.
									if (eIntensity1 > eIntensity2)
									{
										m_TooltipForm.EffectIntensity = "Fade down from " + eIntensity1 + "% to " + eIntensity2 + "%";
									}
									else if (eIntensity1 < eIntensity2)
									{
										m_TooltipForm.EffectIntensity = "Fade up from " + eIntensity1 + "% to " + eIntensity2 + "%";
									}
									else if (eIntensity1 == 100)
									{
										m_TooltipForm.EffectIntensity = "completely on";
									}
									else if (eIntensity1 == 0)
									{
										m_TooltipForm.EffectIntensity = "completely off";
									}
									else
									{
										m_TooltipForm.EffectIntensity = eIntensity1.ToString() + "%";
									}
								}
								else
								{
									m_TooltipForm.EffectTime = "n/a";
									m_TooltipForm.EffectIntensity = "completely off";
									m_TooltipForm.EffectType = "n/a";
								}
							}
							else
							{
								// no effect selected at this time
								m_TooltipForm.EffectTime = "n/a";
								m_TooltipForm.EffectIntensity = "completely off";
								m_TooltipForm.EffectType = "n/a";
							}
						}
					}
					// Recorded only on success, so after an exception the next tick tries again
					// for the same cursor position.
					lastTipPosition = Cursor.Position;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Resetting the count makes the full open delay run again before the tip can reappear.
		/// </summary>
		internal void HideTooltip()
		{
			m_TooltipForm.Hide();
			m_TooltipsCount = 0;
		}

		/// <summary>
		/// Runs as a small state machine: it hides the tip when the mouse leaves the grid,
		/// refreshes an open tip (counting it down if CloseByTime is set), opens the tip once
		/// enough resting ticks have built up, and otherwise counts one more tick.
		/// </summary>
		private void timerGridTip_Tick(object sender, EventArgs e)
		{
			if (!glControlGrid.Visible || timelineControl == null || !m_TooltipsEnabled)
			{
				return;
			}
			bool mouseOverGrid = glControlGrid.ClientRectangle.Contains(glControlGrid.PointToClient(Cursor.Position));
			if (!mouseOverGrid)
			{
				HideTooltip();
				return;
			}
			if (m_TooltipForm.Visible)
			{
				// already showing tooltip form
				if (m_TooltipsCloseByTime)
				{
					// Each tick subtracts the timer interval until the remaining time reaches zero
					// or below, and the tip then closes.
					if (m_TooltipsVisbleMSec > 0)
					{
						// still showing - update values
						m_TooltipsVisbleMSec -= timerGridTip.Interval;
						updateGridTip();
						return;
					}
					else
					{
						// hide and stop counting
						HideTooltip();
						return;
					}
				}
				else
				{
					// always update values
					updateGridTip();
					return;
				}
			}
			else if (!m_TooltipForm.Visible && !contextMenuStripGrid.Visible && !m_EffectDialog.Visible
				&& m_TooltipsCount >= m_TooltipsOpenTicks && Cursor.Position != lastTipPosition)
			{
				// For example, the default of 300 centiseconds gives 3000 milliseconds of display
				// time.
				m_TooltipsVisbleMSec = m_TooltipsCloseCSec * 10; // csec to msec
				Point cursorPosition = Cursor.Position;
				// The tip is offset 16 pixels down and to the right of the cursor, then moved if
				// needed to stay on screen.
				cursorPosition.Offset(16, 16);
				Rectangle toolTipRectangle = FormLocations.ConstrainToScreen(new Rectangle(cursorPosition, m_TooltipForm.Size));
				m_TooltipForm.Location = toolTipRectangle.Location;
				m_TooltipForm.Show(this);
				updateGridTip();
				return;
			}
			// Reached only when the tip was neither open nor opened on this tick, so the count
			// measures how long the mouse has rested over the grid.
			m_TooltipsCount++;
		}

		#region Init

		/// <summary>
		/// The order of steps matters: the sequence must load before the timeline, grids and props
		/// are built, and the handlers for undo, redo and prop-list changes are attached only after
		/// everything else has succeeded.
		/// </summary>
		public void Init()
		{
			if (m_seq == null)
			{
				throw new Exception("Init: no sequence!");
			}
			m_PixelScalingFactor = OpenGLUtils.PixelScalingFactor;
			ReadTooltipSettings();
			stopwatch.Restart();

			// Lets pending painting and input run before the modal wait dialog blocks the UI.
			Application.DoEvents();

			// redraw preview on intensity data update
			m_seq.IntensityDataStateChanged += m_seq_IntensityDataStateChanged;

			string warnings;
			// The wait dialog loads the sequence and collects warnings; if loading fails, Init
			// returns early with only IntensityDataStateChanged attached and buttonProps still
			// disabled.
			using (FormLoadFileWait fwait = new FormLoadFileWait())
			{
				fwait.Sequence = m_seq;

				fwait.StartPosition = FormStartPosition.CenterParent;
				fwait.ShowDialog(this);
				warnings = fwait.Warnings;
			}
			if (!m_seq.IsLoaded)
			{
				MessageBox.Show(warnings, "ERROR");
				return;
			}

			UpdatePreviewName();

			// update the prop views
			toolStripComboBoxPropView.Items.AddRange(m_seq.PropViews.GetViewNames());

			// Another DoEvents so UI can update after lengthy initialization.
			Application.DoEvents();

			// Handle uncaught exceptions
			TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

			// put the timeline into the panel
			if (m_seq.HasMusicFile)
			{
				// The audio timeline is used when there is a music file and loads it later in
				// bwAudio_DoWork; sequences without one get the animation timeline.
				timelineControl = new PE_Timeline_Audio_Control();
			}
			else
			{
				timelineControl = new PE_Timeline_Animation_Control();
			}
			timelineControl.BackColor = SystemColors.Control;
			timelineControl.Dock = DockStyle.Fill;
			timelineControl.Margin = new Padding(0);
			timelineControl.MarkerColor = Color.Black;
			timelineControl.Name = "timelineControl";
			timelineControl.Size = new Size(575, 20);
			timelineControl.TabIndex = 2;
			timelineControl.TimelineBackColor = Color.FromArgb(240, 240, 128);
			timelineControl.TimelineHeight = 24;
			timelineControl.WaveColor = Color.Blue;
			timelineControl.WaveWidth = 1;
			timelineControl.ZoomChanged += timelineControl_ZoomChanged;

			tableLayoutPanelRight.Controls.Add(timelineControl, 0, 0);
			timelineControl.InitTimeline(m_seq.TotalCentiseconds);
			Application.DoEvents();

			if (m_seq.HasMusicFile)
			{
				// read the audio file on a background worker thread; on completion set WaveformHeight, then fit to screen
				timelineControl.UserMessage = "Loading audio...";
				// This try covers only starting the worker; an exception thrown inside DoWork
				// arrives as e.Error in bwAudio_RunWorkerCompleted.
				try
				{
					bwAudio = new BackgroundWorker();
					bwAudio.DoWork += bwAudio_DoWork;
					bwAudio.RunWorkerCompleted += bwAudio_RunWorkerCompleted;
					bwAudio.RunWorkerAsync(m_seq.MusicFilename);
				}
				catch (Exception ex)
				{
					warnings += Environment.NewLine + "Error while loading audio: " + ex.ToString();
				}

			}
			else if (m_seq.TrackCount > 0)
			{
				// Without audio, an unassigned waveform height becomes 0, whereas the audio path
				// uses 1.
				WaveformHeight = (m_seq.WaveformHeightUnassigned) ? 0 : m_seq.WaveformHeight;
				timelineControl.UserMessage = "";
				timelineControl.FitToScreen();
				stopwatch.Stop();
			}
			else
			{
				// With neither a music file nor any tracks, the length is unknown and this is
				// reported as a warning.
				warnings += Environment.NewLine + "Cannot determine the length of the sequence\n";
			}

			// When the preview's vertex buffers were not created, EnablePlaybackButtons also keeps
			// playback disabled.
			if (m_seq.HasPreview && !m_seq.Preview.vbo.BuffersCreated)
			{
				warnings += Environment.NewLine + "The display drivers on your computer are too old. Sequence playback will be disabled.\n";
			}

			LoadTimingGridNames();
			LoadGridProps();

			// When audio is loading, the calculation is started from bwAudio_RunWorkerCompleted
			// instead of here.
			if (bwAudio == null)
			{
				BackgroundCalcIntensities();
			}

			if (!String.IsNullOrEmpty(warnings))
			{
				using (FormLoadFileWarnings fwarn = new FormLoadFileWarnings())
				{
					fwarn.WarningText = warnings;
					fwarn.ShowDialog(this);
				}
			}

			// recalc undo when dirty events added
			m_seq.UndoStackStatusChanged += m_seq_UndoStackStatusChanged;
			m_seq.RedoStackStatusChanged += m_seq_RedoStackStatusChanged;

			// detect when preview changed or effects changed
			m_seq.PropListUpdated += m_seq_PropListUpdated;

			// enable these now that init is done
			buttonProps.Enabled = true;
		}

		/// <summary>
		/// UnobservedTaskException is a static event, so this handler sees unobserved task
		/// exceptions from the whole process; SetObserved stops the runtime's escalation policy,
		/// and the intensity state is marked ERROR.
		/// </summary>
		private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			e.SetObserved();
			m_seq.IntensityDataState = IntensityDataStateEnum.ERROR;
			MessageBox.Show(e.Exception.Message, "Pixel Editor Error (TaskScheduler)");
		}

		/// <summary>
		/// Rebuilds the preview's vertex data for the given window size and then uploads it; it
		/// does nothing when there is no preview.
		/// </summary>
		internal void UpdateVBO(int WindowWidth, int WindowHeight)
		{
			if (m_seq.Preview != null)
			{
				m_seq.Preview.UpdateVBO(WindowWidth, WindowHeight);
				m_seq.Preview.vbo.SendVertexData();
			}
		}

		#endregion

		#region Async loader for Audio

		/// <summary>
		/// Runs on a worker thread, and any exception from LoadMediaFile is passed to the
		/// completion handler in e.Error.
		/// </summary>
		private void bwAudio_DoWork(object sender, DoWorkEventArgs e)
		{
			timelineControl.LoadMediaFile((string)e.Argument);
		}

		/// <summary>
		/// Called on the thread that started the worker, which is the UI thread here, so the
		/// timeline and message boxes can be used directly.
		/// </summary>
		private void bwAudio_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error == null)
			{
				WaveformHeight = m_seq.WaveformHeightUnassigned ? 1 : m_seq.WaveformHeight;
				timelineControl.UserMessage = "";

				timelineControl.FitToScreen();
				stopwatch.Stop();
			}
			else
			{
				timelineControl.UserMessage = "Unable to load: " + m_seq.MusicFilename;
				MessageBox.Show("Unable to load: " + m_seq.MusicFilename + "\n\n" + e.Error.Message);
			}

			// no matter what, let's look to see if we should calc effect intensities
			BackgroundCalcIntensities();
		}
		#endregion

		#region Background Calc Intensities

		/// <summary>
		/// Returns while a round is WORKING; the round's continuation checks again for tracks
		/// needing recalculation, so changes made in the meantime are still picked up.
		/// </summary>
		private void BackgroundCalcIntensities()
		{
			if (m_seq.IntensityDataState == IntensityDataStateEnum.WORKING)
			{
				return;
			}
			try
			{
				BackgroundCalcRecurse();
			}
			catch (Exception ex)
			{
				m_seq.IntensityDataState = IntensityDataStateEnum.ERROR;
				MessageBox.Show(ex.Message, "Pixel Editor Error (BackgroundCalcIntensities)");
			}
		}

		/// <summary>
		/// Each round starts one thread-pool task per track, all using the sequence's cancellation
		/// token. ContinueWhenAll waits for every task to finish, whatever its final status, and
		/// task exceptions are not read here. The continuation runs on the scheduler captured from
		/// the UI synchronization context, so this method must first be called on the UI thread.
		/// The repeated call comes from a continuation, not from nesting on the stack, and ends
		/// when the recalculation list is empty.
		/// </summary>
		private void BackgroundCalcRecurse()
		{
			List<SeqEventCollectionBase> recalcList = m_seq.TracksNeedingRecalc(false);
			if (recalcList.Count == 0)
			{
				m_seq.IntensityDataState = IntensityDataStateEnum.OK;
				return;
			}

			m_seq.IntensityDataState = IntensityDataStateEnum.WORKING;
			DateTime timeStart = DateTime.UtcNow;

			List<Task> tasks = new List<Task>();
			TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();

			foreach (SeqEventCollectionBase col in recalcList)
			{
				// The foreach variable is new on each pass, so each lambda captures its own track.
				Task task = Task.Factory.StartNew(() => col.CalcIntensities(), m_seq.CancellationToken, TaskCreationOptions.None, TaskScheduler.Default);
				tasks.Add(task);
			}

			Task.Factory.ContinueWhenAll(tasks.ToArray(), _ =>
			{
				Debug.WriteLine("Task finished in (msec): " + (DateTime.UtcNow - timeStart).TotalMilliseconds);

				m_seq.IntensityDataState = IntensityDataStateEnum.OK;

				// start job over in case anything changed (it will exit if no work)...
				BackgroundCalcRecurse();
			},
			CancellationToken.None,
			TaskContinuationOptions.None,
			scheduler);
		}
		#endregion

		#region Activate/Deactivate
		/// <summary>
		/// Keeps the toolbar button and the context-menu item in step with the sequence's redo
		/// stack; the undo handler below does the same for undo.
		/// </summary>
		private void m_seq_RedoStackStatusChanged(bool hasItems)
		{
			toolStripButtonRedo.Enabled = hasItems;
			toolStripMenuItemRedo.Enabled = hasItems;
		}

		private void m_seq_UndoStackStatusChanged(bool hasItems)
		{
			toolStripButtonUndo.Enabled = hasItems;
			toolStripMenuItemUndo.Enabled = hasItems;
		}

		/// <summary>
		/// If we can't show a preview, don't let us play anything.
		/// </summary>
		private void EnablePlaybackButtons(bool enabled)
		{
			// Playback needs a preview whose vertex buffers were created, so a true argument is
			// overridden when either is missing.
			bool ena = enabled && m_seq.HasPreview && m_seq.Preview.vbo.BuffersCreated;
			toolStripButtonPlayAll.Enabled = ena;
			toolStripButtonPlayFromHere.Enabled = ena;
			toolStripButtonPlayToHere.Enabled = ena;
			toolStripButtonPlayVisible.Enabled = ena;
			toolStripButtonPause.Enabled = ena;
		}

		/// <summary>
		/// Attached at the start of Init; it updates the intensity-status icon whenever the
		/// sequence's IntensityDataState changes.
		/// </summary>
		void m_seq_IntensityDataStateChanged(object sender, EventArgs e)
		{
			SetIntensityDataIcon(m_seq.IntensityDataState);
		}
		#endregion
	}
}
