/*
 * A window filled by one docked rich text box, which callers reach through the TextBox property.
 */
using System.Windows.Forms;

namespace Veltelio.Postprocessor.Main.Connector
{
	public class conMainForm : Form
	{
		protected RichTextBox m_textBox = new RichTextBox();

		public conMainForm()
		{
			m_textBox.Dock = DockStyle.Fill;
			Controls.Add(m_textBox);
		}

		public RichTextBox TextBox { get { return m_textBox; } }
	}
}
