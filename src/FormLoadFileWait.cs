/*
 * Shows a fixed loading dialog that, once shown, runs Sequence.Load on a BackgroundWorker and
 * closes when the load ends. Load's warnings are left in Warnings for the caller to read after the
 * form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZenriVel.PixelEditor.Core;

namespace ZenriVel.PixelEditor
{
	/// <summary>
	/// Loads Sequence on a worker once shown, keeps the warnings, then closes itself.
	/// </summary>
	public class FormLoadFileWait : Form
	{
		public FormLoadFileWait()
		{
			Text = "Loading";
			ClientSize = new Size(300, 60);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			Controls.Add(new Label { Text = "Loading the sequence, please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
		}

		/// <summary>
		/// Must be set before the form is shown.
		/// </summary>
		public SequenceClass Sequence { get; set; }

		public string Warnings { get; private set; }

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += (sender, args) => Warnings = Sequence.Load();
			// RunWorkerCompleted is raised on the thread that started the worker, here the UI
			// thread, so the form closes itself there.
			worker.RunWorkerCompleted += (sender, args) => Close();
			worker.RunWorkerAsync();
		}
	}
}
