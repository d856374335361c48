/*
 * A borderless, info-coloured form of five caption-and-value label rows, 17 pixels apart, that the
 * properties fill. The first row's caption starts blank and holds RowType, and its value holds
 * RowName.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZenriVel.PixelEditor
{
	/// <summary>
	/// The tooltip over the sequence grid: the row, the timing cell and the event there.
	/// </summary>
	public class FormSequenceGridTip : Form
	{
		private readonly Label[] m_Captions = new Label[5];
		private readonly Label[] m_Values = new Label[5];

		public FormSequenceGridTip()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			BackColor = SystemColors.Info;
			ClientSize = new Size(280, 90);
			// Four fixed captions follow the blank one, which RowType replaces.
			string[] captions = { "", "Grid:", "Effect:", "Type:", "Intensity:" };
			for (int i = 0; i < captions.Length; i++)
			{
				m_Captions[i] = new Label { Text = captions[i], Location = new Point(4, 4 + i * 17), AutoSize = true };
				m_Values[i] = new Label { Location = new Point(64, 4 + i * 17), AutoSize = true };
				Controls.Add(m_Captions[i]);
				Controls.Add(m_Values[i]);
			}
		}

		public string RowType
		{
			get { return m_Captions[0].Text; }
			set { m_Captions[0].Text = value; }
		}

		public string RowName
		{
			get { return m_Values[0].Text; }
			set { m_Values[0].Text = value; }
		}

		public string GridTime
		{
			get { return m_Values[1].Text; }
			set { m_Values[1].Text = value; }
		}

		/// <summary>
		/// Shown beside the Effect: caption, in the third row.
		/// </summary>
		public string EffectTime
		{
			get { return m_Values[2].Text; }
			set { m_Values[2].Text = value; }
		}

		/// <summary>
		/// Shown beside the Type: caption.
		/// </summary>
		public string EffectType
		{
			get { return m_Values[3].Text; }
			set { m_Values[3].Text = value; }
		}

		/// <summary>
		/// Shown beside the Intensity: caption, in the last row.
		/// </summary>
		public string EffectIntensity
		{
			get { return m_Values[4].Text; }
			set { m_Values[4].Text = value; }
		}
	}
}
