using System;
using System.Drawing;
using System.Windows.Forms;

using OpenTK;

using ZenriVel.PixelEditor.Core;

namespace ZenriVel.PixelEditor
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.WriteLine("usage: PixelEditor.exe SEQUENCE_FILE");
				return 1;
			}
			Application.EnableVisualStyles();
			Application.Run(CreateWindow(args[0]));
			return 0;
		}

		/// <summary>
		/// A window holding the sequence tab for the file; the tab loads it once the window shows.
		/// </summary>
		public static Form CreateWindow(string filename)
		{
			PE_SequenceTab_Control tab = new PE_SequenceTab_Control(new SequenceClass(filename), new FormEffectGenerator(), new FormPreviewPlay(), new GLControl(), new GLControl());
			tab.Dock = DockStyle.Fill;
			Form window = new Form { Text = filename, ClientSize = new Size(1000, 500) };
			window.Controls.Add(tab);
			window.Shown += (sender, e) => tab.Init();
			return window;
		}
	}
}
