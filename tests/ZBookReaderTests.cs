/*
 * These tests build a ZBookReader at a fixed size, give it text, and check its layout, scrolling,
 * painting and mouse state. They do this by reading its internal fields and by calling its event
 * handlers directly. The Reader helper sets the size before SetText, so the words are laid out at
 * that width. AssertFlow then recomputes each word's expected position from widths measured in the
 * bold font and compares them with the stored positions.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using bookreader;
using Xunit;

namespace bookreader.Tests
{
	/// <summary>
	/// Drives ZBookReader as a host does: Size and Font, SetText, its public handlers, Paint.
	/// Mono's Windows Forms needs an X display, so these run under xvfb-run.
	/// </summary>
	public class ZBookReaderTests
	{
		/// <summary>
		/// The passage ends in a space, so its copies in Long join as separate words rather than
		/// gluing "control." to "The".
		/// </summary>
		const string Passage = "The words of a long passage are laid out one by one, wrapped at the right edge " +
			"and scrolled with the bar or the wheel when they do not fit the control. ";

		/// <summary>
		/// Twelve copies are far taller than the 176-pixel control at width 200, so the scroll bar
		/// gets a range.
		/// </summary>
		static string Long
		{
			get { return string.Concat(Enumerable.Repeat(Passage, 12)); }
		}

		/// <summary>
		/// The size is set before SetText so that layout wraps at this width, and every test shares
		/// the height of 176.
		/// </summary>
		static ZBookReader Reader(int width, string text)
		{
			ZBookReader reader = new ZBookReader();
			reader.Size = new Size(width, 176);
			reader.SetText(text);
			return reader;
		}

		/// <summary>
		/// The expected layout font is the reader's own font family and size in bold, and every
		/// width check measures in it.
		/// </summary>
		static Font Bold(ZBookReader reader)
		{
			return new Font(reader.Font.Name, reader.Font.Size, FontStyle.Bold);
		}

		// Each word but the line break is measured in the bold font and follows the one before it,
		// or starts the next line when it would cross the line's right end.
		static void AssertFlow(ZBookReader reader)
		{
			Font bold = Bold(reader);
			// The usable line end is the width less 6 and less the scroll bar's width; with a
			// 17-pixel bar, a width of 200 gives 183.
			float right = reader.Width - 6 - reader.vScrollBar1.Width;
			int wraps = 0;
			using (Graphics g = reader.CreateGraphics())
			{
				for (int n = 0; n < reader.words.Length; n++)
				{
					ZBookReader.objWord word = reader.words[n];
					// The line-break word is skipped because its width is not a measured one; the
					// break test expects it to be 0.
					if (word.wordName == @"\n") continue;
					Assert.Equal(g.MeasureString(word.wordName, bold).Width, word.w);
					// The first word, and any word after a break, begins a line, so it has no
					// predecessor to flow from.
					if (n == 0 || reader.words[n - 1].wordName == @"\n") continue;
					ZBookReader.objWord last = reader.words[n - 1];
					// Words are placed one pixel apart.
					float next = last.x + last.w + 1;
					if (next + word.w > right)
					{
						wraps++;
						Assert.Equal(3f, word.x);
						Assert.Equal(last.y + bold.Height, word.y);
					}
					else
					{
						Assert.Equal(next, word.x);
						Assert.Equal(last.y, word.y);
					}
				}
			}
			// Requiring at least one wrap proves the wrapping branch actually ran.
			Assert.True(wraps > 0);
		}

		static bool HasForeColor(Bitmap bitmap, RectangleF area)
		{
			for (int x = Math.Max(0, (int)area.Left); x < Math.Min(bitmap.Width, (int)area.Right); x++)
				for (int y = Math.Max(0, (int)area.Top); y < Math.Min(bitmap.Height, (int)area.Bottom); y++)
				{
					Color c = bitmap.GetPixel(x, y);
					// Only a strongly red pixel counts as drawn text, which the paint test gets by
					// setting ForeColor to red, so the white background and the grey wash are not
					// mistaken for words.
					if (c.R > 150 && c.G < 80 && c.B < 80) return true;
				}
			return false;
		}

		[Fact]
		public void SetTextCollapsesSpacesAndLaysWordsOutFromTheMargin()
		{
			// Leading, doubled and trailing spaces must produce no empty words.
			ZBookReader reader = Reader(600, "  In  the   beginning ");

			Assert.Equal(new[] { "In", "the", "beginning" }, reader.words.Select(w => w.wordName));
			Font bold = Bold(reader);
			using (Graphics g = reader.CreateGraphics())
			{
				// The first line starts at x 3 and y 3, and each later word sits at the previous x
				// plus its width plus 1.
				float x = 3;
				foreach (ZBookReader.objWord word in reader.words)
				{
					Assert.Equal(g.MeasureString(word.wordName, bold), word.wordSize);
					Assert.Equal(x, word.x);
					Assert.Equal(3f, word.y);
					x += word.w + 1;
				}
			}
		}

		[Fact]
		public void LayoutWrapsAtTheRightEdgeAndBreaksAtTheLineBreakWord()
		{
			ZBookReader reader = Reader(200, Passage + @"\n last");
			AssertFlow(reader);

			// The text ends in "\n last", so the last word is "last" and the one before it is the
			// break.
			int br = reader.words.Length - 2;
			ZBookReader.objWord before = reader.words[br - 1];
			Assert.Equal(0f, reader.words[br].w);
			Assert.Equal(3f, reader.words[br + 1].x);
			Assert.Equal(before.y + Bold(reader).Height, reader.words[br + 1].y);
		}

		[Fact]
		public void ScrollRangeCoversTallTextAndIsOffForTextThatFits()
		{
			ZBookReader reader = Reader(200, Long);
			Assert.True(reader.vScrollBar1.Enabled);
			int lastY = (int)reader.words[reader.words.Length - 1].y;
			// For example, a last word at y 900 with a font height of 13 and a height of 176 gives
			// 900 + 26 - 176 = 750.
			Assert.Equal(lastY + reader.Font.Height * 2 - reader.Height, reader.vScrollBar1.Maximum);

			// Text that fits after scrolled text puts the range back to 0, so it shows and the wheel
			// cannot scroll it away.
			reader.vScrollBar1.Value = 200;
			reader.SetText("Short text.");
			Assert.False(reader.vScrollBar1.Enabled);
			Assert.Equal(0, reader.vScrollBar1.Value);
			Assert.Equal(0, reader.vScrollBar1.Maximum);
			// A delta of -120 is one wheel notch downward.
			reader.ZBookReader_MouseWheel(reader, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
			Assert.Equal(0, reader.vScrollBar1.Value);
		}

		[Fact]
		public void MouseWheelScrollsFifteenPixelsANotchWithinTheRange()
		{
			ZBookReader reader = Reader(200, Long);
			VScrollBar bar = reader.vScrollBar1;
			bar.Value = 0;

			// One notch down moves the value by 15, and moving up from 0 stays clamped at 0.
			reader.ZBookReader_MouseWheel(reader, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
			Assert.Equal(15, bar.Value);
			reader.ZBookReader_MouseWheel(reader, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
			Assert.Equal(0, bar.Value);
			reader.ZBookReader_MouseWheel(reader, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
			Assert.Equal(0, bar.Value);

			// Scrolling from 5 below Maximum would reach Maximum + 10, so the value is clamped to
			// Maximum.
			bar.Value = bar.Maximum - 5;
			reader.ZBookReader_MouseWheel(reader, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
			Assert.Equal(bar.Maximum, bar.Value);
		}

		[Fact]
		public void ResizeReflowsAtTheNewWidthAndReturnsToTheTop()
		{
			ZBookReader reader = Reader(200, Long);
			reader.vScrollBar1.Value = 30;

			// The width change alone triggers a reflow, and AssertFlow then checks it against the
			// new width.
			reader.Size = new Size(320, 176);

			AssertFlow(reader);
			Assert.Equal(0, reader.vScrollBar1.Value);
		}

		[Fact]
		public void PaintDrawsOnlyTheWordsInView()
		{
			ZBookReader reader = Reader(200, Long + @"\n \n " + Long);
			reader.ForeColor = Color.Red;
			ZBookReader.objWord[] words = reader.words;
			// This is the break that ends the first Long, and the view is scrolled so that it sits
			// mid-control.
			int br = Array.FindIndex(words, w => w.wordName == @"\n");
			reader.vScrollBar1.Value = (int)words[br].y - reader.Height / 2;
			int top = reader.vScrollBar1.Value;
			int h = Bold(reader).Height;

			// The bitmap reaches well above and below the control, so that a word drawn out of
			// view would show there.
			using (Bitmap bitmap = new Bitmap(reader.Width, reader.Height * 3))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					// Drawing is shifted down by one control height so that anything painted at
					// negative y still lands inside the bitmap.
					g.TranslateTransform(0, reader.Height);
					reader.ZBookReader_Paint(reader, new PaintEventArgs(g, reader.ClientRectangle));
				}
				// A word's bitmap area is its y minus 1, minus the scroll offset, plus the shift;
				// its width is at least 20 so that the zero-width break still gets an area.
				Func<ZBookReader.objWord, bool> drawn = word => HasForeColor(bitmap,
					new RectangleF(word.x, word.y - 1 - top + reader.Height, Math.Max(word.w, 20), h));

				Assert.True(drawn(words[br - 1]));
				Assert.False(drawn(words[br]));
				// This is the last word whose whole line lies above the view.
				Assert.False(drawn(words.Last(w => w.y - 1 - top < -h)));
				Assert.False(drawn(words.First(w => w.y - 1 - top > reader.Height)));
			}
		}

		[Fact]
		public void PaintingErasesTheBackgroundUnderTheWash()
		{
			ZBookReader reader = Reader(200, Passage);
			using (Bitmap bitmap = new Bitmap(reader.Width, reader.Height))
			{
				reader.DrawToBitmap(bitmap, reader.ClientRectangle);
				// Below the text, the white BackColor under the half-transparent black wash: opaque grey.
				Color below = bitmap.GetPixel(reader.Width / 2, reader.Height - 2);
				// Full alpha shows the background was painted opaque before the half-transparent
				// wash.
				Assert.Equal(255, below.A);
				Assert.InRange(below.R, 100, 160);
			}
		}

		[Fact]
		public void MousePressIsTrackedForTheLeftButtonOnly()
		{
			ZBookReader reader = Reader(200, Passage);
			// The regions are set to non-default values so that a reset to -1 can be seen.
			reader.cursorRegionLower = 4;
			reader.cursorRegionUpper = 9;

			reader.ZBookReader_MouseDown(reader, new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0));
			Assert.Equal(1, reader.mouseState);
			Assert.Equal(10, reader.mouseDownX);
			Assert.Equal(20, reader.mouseDownY);
			Assert.Equal(-1, reader.cursorRegionLower);
			Assert.Equal(-1, reader.cursorRegionUpper);

			reader.cursorRegionLower = 4;
			reader.cursorRegionUpper = 9;
			// A right-button release and press must leave the tracked state and the regions
			// untouched.
			reader.ZBookReader_MouseUp(reader, new MouseEventArgs(MouseButtons.Right, 1, 30, 40, 0));
			reader.ZBookReader_MouseDown(reader, new MouseEventArgs(MouseButtons.Right, 1, 30, 40, 0));
			Assert.Equal(1, reader.mouseState);
			Assert.Equal(10, reader.mouseDownX);
			Assert.Equal(20, reader.mouseDownY);
			Assert.Equal(4, reader.cursorRegionLower);
			Assert.Equal(9, reader.cursorRegionUpper);

			reader.ZBookReader_MouseUp(reader, new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0));
			Assert.Equal(0, reader.mouseState);
		}

		[Fact]
		public void InitFontsMeasuresAndLaysOutAgainInTheNewFont()
		{
			// A host may set Font and call InitFonts before it sets any text.
			ZBookReader reader = new ZBookReader();
			reader.Size = new Size(300, 176);
			// InitFonts must work with no words yet.
			reader.InitFonts();
			reader.SetText(Passage);
			float before = reader.words[0].w;

			reader.Font = new Font(reader.Font.FontFamily, 16);
			reader.InitFonts();

			// The larger font measures the first word wider, which shows that the words were
			// measured again.
			Assert.True(reader.words[0].w > before);
			AssertFlow(reader);
		}
	}
}
