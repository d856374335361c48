/*
 * Keeps the tab's prop list, vertical scroll bar and OpenGL grid in step. LoadGridProps fills the
 * rows from the sequence and the chosen prop view and sizes the scroll bar. The wheel and the
 * scroll bar move the list's TopIndex and redraw the grid. Stopping playback, the intensity state
 * and zoom changes update the markers and the toolbar and redraw the grid.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ZenriVel.PixelEditor.Core;

namespace ZenriVel.PixelEditor
{
	public partial class PE_SequenceTab_Control
	{
		#region Properties

		/// <summary>
		/// Stands for no playback marker to draw.
		/// </summary>
		private static readonly Point InvalidPlaybackMarker = new Point(-1, -1);

		// Pixels of one waveform band; the sequence's WaveformHeight counts bands.
		private const int WaveformBandHeight = 40;

		private IPropPlayback PlayItem { get; set; }

		private bool DraggingTimingMark { get; set; }

		private Color PlaybackMarkerColor { get; set; }

		private int WaveformHeight
		{
			set
			{
				// Two bands give 80 pixels; the top row of the right-hand table grows to the
				// timeline plus the waveform, so the grid starts below both.
				timelineControl.WaveformHeight = value * WaveformBandHeight;
				tableLayoutPanelRight.RowStyles[0].Height = timelineControl.TimelineHeight + timelineControl.WaveformHeight;
			}
		}

		#endregion

		#region Rows

		private void LoadTimingGridNames()
		{
			toolStripComboBoxTimingGrid.Items.Clear();
			toolStripComboBoxTimingGrid.Items.AddRange(m_seq.TimingGridNames.ToArray());
			if (toolStripComboBoxTimingGrid.Items.Count > 0)
			{
				// The first grid is chosen only when the sequence has any.
				toolStripComboBoxTimingGrid.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// The rows are the sequence's tracks, only the chosen prop view's unless the default
		/// view is chosen.
		/// </summary>
		private void LoadGridProps()
		{
			string view = (string)toolStripComboBoxPropView.SelectedItem;
			// The chosen name must be the default view or a key of PropViews; rows keep the order
			// of Tracks, not the view's order.
			string[] rows = (view == DefaultPropViewName) ? null : m_seq.PropViews[view];
			m_GridProps.Clear();
			m_GridProps.AddRange(m_seq.Tracks.Where(track => rows == null || rows.Contains(track.GridDisplayName)));
			ListBoxProps.BeginUpdate();
			ListBoxProps.Items.Clear();
			ListBoxProps.Items.AddRange(m_GridProps.ToArray());
			ListBoxProps.EndUpdate();
			// Scrolls back to the first row. Maximum is the last row's index and LargeChange the
			// rows that fit, so 200 pixels of 16-pixel items give 12.
			vScrollBar1.Value = 0;
			vScrollBar1.Maximum = Math.Max(0, m_GridProps.Count - 1);
			vScrollBar1.LargeChange = Math.Max(1, ListBoxProps.ClientSize.Height / ListBoxProps.ItemHeight);
			glControlGrid.Invalidate();
		}

		private void comboBoxPropViews_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadGridProps();
		}

		private void ClearSelection()
		{
			m_selectStartPropIdx = -1;
			m_selectEndPropIdx = -1;
			m_selectStartTime = -1;
			m_selectEndTime = -1;
		}

		/// <summary>
		/// A row a notch, kept within the rows that can be scrolled to.
		/// </summary>
		private void HandleMouseWheel(MouseEventArgs e)
		{
			// One row per notch of the standard wheel delta, upward for a positive delta; a delta
			// smaller than a notch moves no row.
			int top = vScrollBar1.Value - e.Delta / SystemInformation.MouseWheelScrollDelta;
			// Capped at Maximum - LargeChange + 1, the last top row that dragging reaches: 30 rows
			// with 12 visible allow up to 18. Minimum wins when fewer rows exist than fit.
			vScrollBar1.Value = Math.Max(vScrollBar1.Minimum, Math.Min(top, vScrollBar1.Maximum - vScrollBar1.LargeChange + 1));
		}

		private void vScrollBar1_ValueChanged(object sender, EventArgs e)
		{
			// The list has no scroll bar of its own, so it follows this one.
			ListBoxProps.TopIndex = vScrollBar1.Value;
			glControlGrid.Invalidate();
		}

		#endregion

		#region Playback and state

		private void StopPlayback()
		{
			// The state and both markers change together under playstateLock; the redraw comes
			// after the lock is released.
			lock (playstateLock)
			{
				_playState = PlayStateEnum.Stopped;
				m_PlaybackMarkerStart = InvalidPlaybackMarker;
				m_PlaybackMarkerEnd = InvalidPlaybackMarker;
			}
			glControlGrid.Invalidate();
		}

		private void SetIntensityDataIcon(IntensityDataStateEnum state)
		{
			Icon icon = (state == IntensityDataStateEnum.OK) ? SystemIcons.Information : (state == IntensityDataStateEnum.WORKING) ? SystemIcons.Application : SystemIcons.Error;
			toolStripPictureBoxPreviewCalc.Image = icon.ToBitmap();
			toolStripPictureBoxPreviewCalc.ToolTipText = "Intensity data: " + state;
			// Playback buttons are enabled only while the intensity data is OK.
			EnablePlaybackButtons(state == IntensityDataStateEnum.OK);
		}

		private void timelineControl_ZoomChanged(object sender, EventArgs e)
		{
			// Redraws the grid when the timeline reports a new zoom.
			glControlGrid.Invalidate();
		}

		#endregion
	}
}
