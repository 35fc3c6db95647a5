using System;
using System.IO;
using System.Windows.Forms;
using bookreader;

namespace example
{
	/// <summary>
	/// Opens a window with a ZBookReader showing the file named as the first argument.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			string text = args.Length > 0 ? File.ReadAllText(args[0]) :
				"In the beginning was the word, and the word was laid out one at a time.\n" +
				"Each line of the file ends in a forced line break.\n" +
				"Long lines wrap at the right edge, and a long passage scrolls.";
			Form form = new Form();
			form.Text = "ZBookReader example";
			form.Size = new System.Drawing.Size(400, 300);
			ZBookReader reader = new ZBookReader();
			reader.Dock = DockStyle.Fill;
			form.Controls.Add(reader);
			// Each line end becomes the control's own line-break word.
			reader.SetText(text.Replace("\r\n", "\n").Replace("\n", @" \n "));
			Application.Run(form);
		}
	}
}
