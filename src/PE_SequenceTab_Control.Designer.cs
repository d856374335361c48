using System.Drawing;
using System.Windows.Forms;

using ZenriVel.PixelEditor.Controls;

namespace ZenriVel.PixelEditor
{
	partial class PE_SequenceTab_Control
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tableLayoutPanelOuter = new TableLayoutPanel();
			this.tableLayoutPanelToolStrips = new TableLayoutPanel();
			this.toolStripPropView = new ToolStrip();
			this.toolStripComboBoxPropView = new ToolStripComboBox();
			this.toolStripTimingGrid = new ToolStrip();
			this.toolStripComboBoxTimingGrid = new ToolStripComboBox();
			this.toolStripPreview = new ToolStrip();
			this.toolStripSplitButtonPreviewName = new ToolStripSplitButton();
			this.toolStripPictureBoxPreviewCalc = new ToolStripPictureBox();
			this.toolStripPlayButtons = new ToolStrip();
			this.toolStripButtonPlayAll = new ToolStripButton();
			this.toolStripButtonPlayFromHere = new ToolStripButton();
			this.toolStripButtonPlayToHere = new ToolStripButton();
			this.toolStripButtonPlayVisible = new ToolStripButton();
			this.toolStripButtonPause = new ToolStripButton();
			this.toolStripButtonStop = new ToolStripButton();
			this.toolStrip2 = new ToolStrip();
			this.toolStripButtonUndo = new ToolStripButton();
			this.toolStripButtonRedo = new ToolStripButton();
			this.splitContainer1 = new SplitContainer();
			this.tableLayoutPanelLeft = new TableLayoutPanel();
			this.buttonProps = new Button();
			this.ListBoxProps = new PE_ListBox_NoScroll();
			this.tableLayoutPanelRight = new TableLayoutPanel();
			this.glControlGrid = new OpenTK.GLControl();
			this.vScrollBar1 = new VScrollBar();
			this.contextMenuStripGrid = new ContextMenuStrip(this.components);
			this.toolStripMenuItemUndo = new ToolStripMenuItem();
			this.toolStripMenuItemRedo = new ToolStripMenuItem();
			this.timerGridTip = new Timer(this.components);
			this.tableLayoutPanelOuter.SuspendLayout();
			this.tableLayoutPanelToolStrips.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.tableLayoutPanelLeft.SuspendLayout();
			this.tableLayoutPanelRight.SuspendLayout();
			this.SuspendLayout();

			this.tableLayoutPanelOuter.ColumnCount = 1;
			this.tableLayoutPanelOuter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelOuter.RowCount = 2;
			this.tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelOuter.Controls.Add(this.tableLayoutPanelToolStrips, 0, 0);
			this.tableLayoutPanelOuter.Controls.Add(this.splitContainer1, 0, 1);
			this.tableLayoutPanelOuter.Dock = DockStyle.Fill;

			this.tableLayoutPanelToolStrips.AutoSize = true;
			this.tableLayoutPanelToolStrips.ColumnCount = 5;
			this.tableLayoutPanelToolStrips.RowCount = 1;
			this.tableLayoutPanelToolStrips.Controls.Add(this.toolStripPropView, 0, 0);
			this.tableLayoutPanelToolStrips.Controls.Add(this.toolStripTimingGrid, 1, 0);
			this.tableLayoutPanelToolStrips.Controls.Add(this.toolStripPreview, 2, 0);
			this.tableLayoutPanelToolStrips.Controls.Add(this.toolStripPlayButtons, 3, 0);
			this.tableLayoutPanelToolStrips.Controls.Add(this.toolStrip2, 4, 0);
			this.tableLayoutPanelToolStrips.Dock = DockStyle.Fill;
			this.tableLayoutPanelToolStrips.Margin = new Padding(0);

			this.toolStripPropView.Dock = DockStyle.None;
			this.toolStripPropView.Items.AddRange(new ToolStripItem[] { this.toolStripComboBoxPropView });
			this.toolStripComboBoxPropView.DropDownStyle = ComboBoxStyle.DropDownList;
			this.toolStripComboBoxPropView.Size = new Size(150, 25);

			this.toolStripTimingGrid.Dock = DockStyle.None;
			this.toolStripTimingGrid.Items.AddRange(new ToolStripItem[] { this.toolStripComboBoxTimingGrid });
			this.toolStripComboBoxTimingGrid.DropDownStyle = ComboBoxStyle.DropDownList;
			this.toolStripComboBoxTimingGrid.Size = new Size(120, 25);

			this.toolStripPreview.Dock = DockStyle.None;
			this.toolStripPreview.Items.AddRange(new ToolStripItem[] { this.toolStripSplitButtonPreviewName, this.toolStripPictureBoxPreviewCalc });

			this.toolStripPlayButtons.Dock = DockStyle.None;
			this.toolStripPlayButtons.Items.AddRange(new ToolStripItem[] { this.toolStripButtonPlayAll, this.toolStripButtonPlayFromHere, this.toolStripButtonPlayToHere, this.toolStripButtonPlayVisible, this.toolStripButtonPause, this.toolStripButtonStop });
			this.toolStripButtonPlayAll.Enabled = false;
			this.toolStripButtonPlayAll.Text = "Play All";
			this.toolStripButtonPlayFromHere.Enabled = false;
			this.toolStripButtonPlayFromHere.Text = "Play From Here";
			this.toolStripButtonPlayToHere.Enabled = false;
			this.toolStripButtonPlayToHere.Text = "Play To Here";
			this.toolStripButtonPlayVisible.Enabled = false;
			this.toolStripButtonPlayVisible.Text = "Play Visible";
			this.toolStripButtonPause.Enabled = false;
			this.toolStripButtonPause.Text = "Pause";
			this.toolStripButtonStop.Text = "Stop";
			this.toolStripButtonStop.Click += new System.EventHandler(this.buttonStop_Click);

			this.toolStrip2.Dock = DockStyle.None;
			this.toolStrip2.Items.AddRange(new ToolStripItem[] { this.toolStripButtonUndo, this.toolStripButtonRedo });
			this.toolStripButtonUndo.Enabled = false;
			this.toolStripButtonUndo.Text = "Undo";
			this.toolStripButtonRedo.Enabled = false;
			this.toolStripButtonRedo.Text = "Redo";

			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.FixedPanel = FixedPanel.Panel1;
			this.splitContainer1.Margin = new Padding(0);
			this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanelLeft);
			this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanelRight);
			this.splitContainer1.Size = new Size(800, 450);
			this.splitContainer1.SplitterDistance = 200;

			this.tableLayoutPanelLeft.ColumnCount = 1;
			this.tableLayoutPanelLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelLeft.RowCount = 2;
			this.tableLayoutPanelLeft.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this.tableLayoutPanelLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelLeft.Controls.Add(this.buttonProps, 0, 0);
			this.tableLayoutPanelLeft.Controls.Add(this.ListBoxProps, 0, 1);
			this.tableLayoutPanelLeft.Dock = DockStyle.Fill;

			this.buttonProps.Dock = DockStyle.Fill;
			this.buttonProps.Enabled = false;
			this.buttonProps.Margin = new Padding(0);
			this.buttonProps.Text = "Props";

			this.ListBoxProps.DisplayMember = "GridDisplayName";
			this.ListBoxProps.Dock = DockStyle.Fill;
			this.ListBoxProps.IntegralHeight = false;
			this.ListBoxProps.Margin = new Padding(0);

			this.tableLayoutPanelRight.ColumnCount = 2;
			this.tableLayoutPanelRight.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelRight.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayoutPanelRight.RowCount = 2;
			this.tableLayoutPanelRight.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this.tableLayoutPanelRight.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelRight.Controls.Add(this.glControlGrid, 0, 1);
			this.tableLayoutPanelRight.Controls.Add(this.vScrollBar1, 1, 1);
			this.tableLayoutPanelRight.Dock = DockStyle.Fill;

			this.glControlGrid.BackColor = Color.Black;
			this.glControlGrid.ContextMenuStrip = this.contextMenuStripGrid;
			this.glControlGrid.Dock = DockStyle.Fill;
			this.glControlGrid.Margin = new Padding(0);

			this.vScrollBar1.Dock = DockStyle.Fill;
			this.vScrollBar1.ValueChanged += new System.EventHandler(this.vScrollBar1_ValueChanged);

			this.contextMenuStripGrid.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItemUndo, this.toolStripMenuItemRedo });
			this.toolStripMenuItemUndo.Enabled = false;
			this.toolStripMenuItemUndo.Text = "Undo";
			this.toolStripMenuItemRedo.Enabled = false;
			this.toolStripMenuItemRedo.Text = "Redo";

			this.timerGridTip.Enabled = true;
			this.timerGridTip.Interval = 100;
			this.timerGridTip.Tick += new System.EventHandler(this.timerGridTip_Tick);

			this.Controls.Add(this.tableLayoutPanelOuter);
			this.Size = new Size(800, 500);
			this.tableLayoutPanelOuter.ResumeLayout(false);
			this.tableLayoutPanelOuter.PerformLayout();
			this.tableLayoutPanelToolStrips.ResumeLayout(false);
			this.tableLayoutPanelToolStrips.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.tableLayoutPanelLeft.ResumeLayout(false);
			this.tableLayoutPanelRight.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
