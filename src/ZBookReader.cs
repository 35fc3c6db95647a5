/*
 * A Windows Forms control that splits a passage into words, measures each word in a bold copy of
 * the control's font, lays the words out left to right with wrapping, and paints them with a drop
 * shadow over an optional darkened background image. SetText builds the word array and calls
 * InitFonts, which measures every word and then calls calcWords to set positions and the scroll
 * range. Paint only reads those positions, offset by the scroll bar's Value. Resize reruns the
 * layout, while the wheel and the scroll bar change Value and repaint. InitFonts must run before
 * calcWords or Paint handle a non-empty word array, because both read wordFont.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Text;

namespace bookreader
{
	/// <summary>
	/// Control that lays out and draws a passage of text word by word.
	/// </summary>
	public class ZBookReader : System.Windows.Forms.UserControl
	{
        /// <summary> 
        /// A single word of the displayed text and its layout.
        /// </summary>
        public struct objWord
        {
            public string wordName;
            public int wordStyle;       // 0 = normal word, 1 = bold word, 2 = italic word, 3 = subscripted word, 4 = Strong's
            public float x;             // x position of word
            /// <summary>
            /// Set by calcWords in unscrolled content coordinates, and Paint subtracts the scroll
            /// bar value from it.
            /// </summary>
            public float y;             // y position of word
            /// <summary>
            /// Zero for line-break tokens.
            /// </summary>
            public float w;             // width of word
            public float h;             // height of word
            public bool highlighted;    // true if word is highlighted
            public System.Drawing.Color highlightColor;
            public System.Drawing.SizeF wordSize;
            public bool selected;
        };
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.VScrollBar vScrollBar1;
		/// <summary>
		/// Recreated by InitFonts and null until then.
		/// </summary>
		private System.Drawing.Font wordFont;
	    /// <summary>
	    /// Loaded only when the file exists next to the executable, and drawn unscaled at the
	    /// top-left corner.
	    /// </summary>
	    private System.Drawing.Bitmap bmp;
        public int cursorRegionLower = -1, cursorRegionUpper = -1;
        /// <summary>
        /// Null until SetText runs. An entry whose text is the two characters backslash and n
        /// forces a line break.
        /// </summary>
        public ZBookReader.objWord[] words;
        /// <summary>
        /// Set to 1 on a left press and back to 0 on a left release.
        /// </summary>
        public int mouseState = 0;
        public int mouseDownX, mouseDownY;
        public System.Drawing.Color HighlightColor = System.Drawing.Color.Yellow;
        private System.Windows.Forms.Panel panel1;
        internal System.Windows.Forms.ImageList ImageList2;
        public int selectedVerse;
        /// <summary>
        /// Initializes a new instance of the ZBookReader class.
		/// </summary>
        public ZBookReader()
		{
			InitializeComponent();

            // UserPaint and AllPaintingInWmPaint route all drawing through Paint, and DoubleBuffer
            // removes flicker. ResizeRedraw repaints the whole control on every size change.
            SetStyle(ControlStyles.AllPaintingInWmPaint |
				ControlStyles.UserPaint |
				ControlStyles.DoubleBuffer |
				ControlStyles.ResizeRedraw, true);

			//This changes to the background picture
			if(File.Exists(Path.Combine(Application.StartupPath, "background2.JPG")))
                bmp = new Bitmap(Path.Combine(Application.StartupPath, "background2.JPG"));
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ZBookReader));
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.ImageList2 = new System.Windows.Forms.ImageList(this.components);
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// vScrollBar1
			// 
			this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vScrollBar1.Enabled = false;
			this.vScrollBar1.LargeChange = 20;
			this.vScrollBar1.Location = new System.Drawing.Point(0, 0);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.Size = new System.Drawing.Size(20, 176);
			this.vScrollBar1.SmallChange = 10;
			this.vScrollBar1.TabIndex = 0;
			this.vScrollBar1.Value = 25;
			this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.vScrollBar1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(180, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(20, 176);
			this.panel1.TabIndex = 1;
			// 
			// ImageList2
			// 
			this.ImageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.ImageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.ImageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList2.ImageStream")));
			this.ImageList2.TransparentColor = System.Drawing.Color.White;
			// 
			// ZBookReader
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panel1);
			this.ForeColor = System.Drawing.Color.Black;
			this.Name = "ZBookReader";
			this.Size = new System.Drawing.Size(200, 176);
			this.Resize += new System.EventHandler(this.ZBookReader_Resize);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ZBookReader_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ZBookReader_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ZBookReader_MouseMove);
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.ZBookReader_MouseWheel);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ZBookReader_MouseDown);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		//This initializes things like height, width, etc etc
		public void InitFonts()
		{
            // The old font is disposed before it is replaced, so repeated calls do not pile up
            // font handles.
            if (wordFont != null) wordFont.Dispose();
            // Keeps the current Font's name and size but always uses bold, so changing Font needs
            // another InitFonts call.
            wordFont = new System.Drawing.Font(Font.Name, Font.Size, System.Drawing.FontStyle.Bold);
            
            // Measures the size of the words
            Graphics g = this.CreateGraphics();
            // When words is null the loop is skipped, and calcWords then only disables the scroll
            // bar.
            for(int i = 0; words != null && i < words.Length; i++)
            {
                words[i].wordSize = g.MeasureString(words[i].wordName, this.wordFont);
            }
            g.Dispose();
            // Layout must follow measuring, since calcWords reads wordSize.Width.
            calcWords();
		}

        public void SetText(string bodyText)
        {
            // Every run of spaces is collapsed to one, so no empty words are made.
            while (bodyText.Contains("  ")) bodyText = bodyText.Replace("  ", " ");
            bodyText = bodyText.Trim();
            bodyText = bodyText.TrimStart();
            bodyText = bodyText.TrimEnd();
            // For example, "  In the  beginning " becomes "In the beginning" and gives three
            // words. Empty text still gives one empty word, and tabs or line feeds are not split
            // on.
            int wordNumbers  = bodyText.Split(" ".ToCharArray()).Length;
            // Split the text chapter's words into a words string array.
            string[] wordArray = bodyText.Split(" ".ToCharArray());
            // The new array replaces the old one, so all layout fields stay zero until InitFonts
            // reaches calcWords.
            words = new objWord[wordNumbers];
            // Loop to fill the array of words
            for (int i = 0; i < wordNumbers; i++)
            {
                words[i].wordName = wordArray[i];
                words[i].highlighted = false;
                words[i].wordSize = System.Drawing.SizeF.Empty;
            }
            InitFonts();
            this.Invalidate();
        }
        public void ZBookReader_Resize(object sender, EventArgs e)
        {
            calcWords();
            // The view always returns to the top after a resize, even if calcWords kept a valid
            // value.
            vScrollBar1.Value = 0;
        }
        public void ZBookReader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                mouseState = 1;
                mouseDownX = e.X;
                mouseDownY = e.Y;
                // A left press clears the cursor region to -1 on both ends.
                cursorRegionLower = -1;
                cursorRegionUpper = -1;
            }
        }
        public void ZBookReader_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                mouseState = 0;
            }
        }
        public void ZBookReader_MouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                // One wheel notch reports a Delta of 120 and moves the view by 15 pixels. Rolling
                // forward gives a positive Delta, which lowers Value and scrolls up. The result is
                // clamped to the range 0 to Maximum.
                int newValue = vScrollBar1.Value - (e.Delta / 8);
                if (newValue < 0) newValue = 0;
                if (newValue > vScrollBar1.Maximum) newValue = vScrollBar1.Maximum;
                vScrollBar1.Value = newValue;
                this.Invalidate();
            }
            catch (Exception)
            {
            }
        }
        public void ZBookReader_MouseMove(object sender, MouseEventArgs e)
        {
            // LMB = ignore, no modifiers
            if (e.Button == System.Windows.Forms.MouseButtons.Left) return;
            // RMB = ignore, no modifiers
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Do nothing
            }
        }
        public void calcWords()
        {
            // Margins and the gap between words are in pixels.
            int textMarginX = 3;
            int textMarginY = 3;
            int gap = 1;
            if (words != null)
            {
                if (words.Length > 0)
                {
                    float x = textMarginX;
                    float y = textMarginY;
                    for (int n = 0; n < words.Length; n++)
                    {
                        // The verbatim string is a backslash followed by n, not a newline
                        // character. The token starts a new line and takes no width.
                        if (words[n].wordName == @"\n")
                        {
                            x = textMarginX;
                            y = y + wordFont.Height;
                            words[n].x = x;
                            words[n].y = y;
                            words[n].w = 0;
                            words[n].h = wordFont.Height;
                        }
                        else
                        {
                            float w = words[n].wordSize.Width;
                            // The usable width is Width minus both margins minus the scroll bar.
                            // With Width 200 and a 20-pixel bar, that is 200 - 6 - 20 = 174, so a
                            // 20-wide word at x = 160 wraps. A word wider than the line is still
                            // placed at the margin and overflows.
                            if (x + w > Width - textMarginX * 2 - vScrollBar1.Width)
                            {
                                x = textMarginX;
                                y = y + wordFont.Height;
                            }
                            words[n].x = x;
                            words[n].y = y;
                            words[n].w = w;
                            words[n].h = wordFont.Height;
                            // The next word starts one gap past this word's measured width.
                            x = x + w + gap;
                        }
                    }
                    bool enabled = true;
                    // Range is the laid-out height plus two lines of slack minus the visible
                    // height. For example, last y = 400, FontHeight = 16, Height = 176 gives 400 +
                    // 32 - 176 = 256; zero or below means the text fits, the bar is disabled and
                    // the range goes back to 0.
                    int newMaximum = (int)y + FontHeight * 2 - Height;
                    if (newMaximum <= 0)
                    {
                        enabled = false;
                        // Value is reset before Maximum drops to 0, so it never lies outside the
                        // range.
                        vScrollBar1.Value = 0;
                        vScrollBar1.Maximum = 0;
                    }
                    else
                    {
                        enabled = true;
                        // Value is clamped first, so lowering Maximum never leaves it past the
                        // end.
                        if (vScrollBar1.Value > newMaximum) vScrollBar1.Value = newMaximum;
                        vScrollBar1.Maximum = newMaximum;
                    }
                    vScrollBar1.Enabled = enabled;
                }
                else vScrollBar1.Enabled = false;
            }
            else vScrollBar1.Enabled = false;
        }
		public void ZBookReader_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
            // The scroll offset is read once, so every word in this paint uses the same value.
            int scrollBarValue = vScrollBar1.Value;
            //Draws the background picture
            if (bmp != null) e.Graphics.DrawImageUnscaled(bmp, 0, 0);
            // A black wash at alpha 125 of 255 darkens the background image before the text is
            // drawn.
            using (SolidBrush washBrush = new SolidBrush(Color.FromArgb(125, Color.Black)))
                e.Graphics.FillRectangle(washBrush, 0, 0, Width, Height);
            
            int backRed = (int)(this.BackColor.R * 0.9f);
            int backGreen = (int)(this.BackColor.G * 0.9f);
            int backBlue = (int)(this.BackColor.B * 0.9f);
            SolidBrush backBrush1 = new SolidBrush(Color.FromArgb(backRed, backGreen, backBlue));
            SolidBrush wordBrush1 = new SolidBrush(this.ForeColor);
            if (words != null)
            {
                if (words.Length > 0)
                {
                    for (int i = 0; i < words.Length; i++)
                    {
                        // The 1-pixel lift and the scroll offset turn content y into screen y. For
                        // example, y = 403 with Value 256 gives drawY 146.
                        float drawY = words[i].y - 1 - scrollBarValue;
                        // A word is drawn only if some of it can show, from one font height above
                        // the top edge down to the bottom edge.
                        bool shouldDraw = drawY >= (- wordFont.Height) && drawY <= Height;
                        // Line-break tokens are never drawn.
                        if (words[i].wordName == @"\n") shouldDraw = false;
                        if (shouldDraw)
                        {
                            //shadow
                            e.Graphics.DrawString(words[i].wordName, wordFont, Brushes.Black, words[i].x + 1, drawY + 1);
                            //actual word
                            e.Graphics.DrawString(words[i].wordName, wordFont, wordBrush1, words[i].x, drawY);
                        }
                    }
                }
            }
            // The brushes are created on every paint, so they are disposed here each time.
            backBrush1.Dispose();
            wordBrush1.Dispose();
		}

        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            // Paint reads the scroll bar's Value, so a repaint is all that scrolling needs.
            this.Invalidate();
        }

        private void ZBookReader_Load(object sender, System.EventArgs e)
        {

        }

        public void ToolBar2_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
        }

        public void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
        }

	}
}
