/*
 * Tests the digitizers both through Form1's controls and directly. Image paints a bitmap pixel by
 * pixel from a function of x and y. Digitize passes that bitmap through a temporary PNG and the
 * form, then reads back the Points text. The other tests build ColorDigitizer or EdgeDigitizer
 * themselves and read the point lists. Expected values come from the pictures: band boundaries for
 * colour, and a line x = a ± y / 3 for edges, allowing one column either way.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Drarevia.DigiTaser;
using Xunit;

namespace Drarevia.Tests
{
	public class DigiTaserTests
	{
		private static Bitmap Image(int width, int height, Func<int, int, Color> paint)
		{
			Bitmap bmp = new Bitmap(width, height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					bmp.SetPixel(x, y, paint(x, y));
			return bmp;
		}

		/// <summary>
		/// Saves the image, opens Form1 on it as Program does, sets the start point and method
		/// through its controls, clicks Digitize and returns the result lines split at the tabs.
		/// </summary>
		private static string[][] Digitize(Bitmap bmp, int x, int y, string method)
		{
			// A unique name keeps repeated runs from reading each other's images.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			bmp.Save(path, ImageFormat.Png);
			using (Form1 form = new Form1(new[] { path }))
			{
				form.Show();
				((NumericUpDown)form.Controls.Find("X", true)[0]).Value = x;
				((NumericUpDown)form.Controls.Find("Y", true)[0]).Value = y;
				((ComboBox)form.Controls.Find("Method", true)[0]).SelectedItem = method;
				((Button)form.Controls.Find("Digitize", true)[0]).PerformClick();
				string text = form.Controls.Find("Points", true)[0].Text;
				// Each line is one point, with its fields split at tabs; blank lines are dropped.
				return text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split('\t')).ToArray();
			}
		}

		[Fact]
		public void ColourListsTheRowsWhereTheColumnChanges()
		{
			Bitmap bmp = Image(20, 30, (x, y) => y < 10 ? Color.White : y < 20 ? Color.Red : Color.Blue);
			// Starting at (5,0), row 0 is recorded as the first point, then rows 10 and 20 where
			// the colour changes; each line reads x, y, colour.
			Assert.Equal(new[] { "5 0 255255255", "5 10 255000000", "5 20 000000255" },
				Digitize(bmp, 5, 0, "Colour").Select(point => string.Join(" ", point)));
		}

		[Fact]
		public void EdgeFollowsASlantedEdgeDownTheImage()
		{
			// black left of x = 10 + y / 3; 61 rows take CompletionPercent past 100
			string[][] points = Digitize(Image(40, 61, (x, y) => x < 10 + y / 3 ? Color.Black : Color.White), 10, 0, "Edge");
			// Row 0 is only sampled, so points fall at rows 3, 6, …, 60 with the default Jump 3;
			// the next step reaches row 63 and stops.
			Assert.Equal(Enumerable.Range(1, 20).Select(i => 3 * i), points.Select(point => int.Parse(point[1])));
			foreach (string[] point in points)
				Assert.InRange(int.Parse(point[0]) - (10 + int.Parse(point[1]) / 3), -1, 1);
		}

		private static int[] ColourRows(Bitmap bmp, int tolerance, int jump)
		{
			ColorDigitizer digitizer = new ColorDigitizer(bmp, 0, 0);
			digitizer.Tolerance = tolerance;
			digitizer.Jump = jump;
			// 100 steps exceed the 10 rows, so the whole column is scanned.
			digitizer.ConvertPortion(100);
			return digitizer.Y_points.ToArray();
		}

		[Fact]
		public void ColourToleranceBoundsAreExclusive()
		{
			// A red of 119 against 100 is inside the exclusive bound of 20, while 120 is outside
			// it.
			Assert.Equal(new[] { 0 }, ColourRows(Image(1, 10, (x, y) => y < 5 ? Color.FromArgb(100, 100, 100) : Color.FromArgb(119, 100, 100)), 20, 3));
			Assert.Equal(new[] { 0, 5 }, ColourRows(Image(1, 10, (x, y) => y < 5 ? Color.FromArgb(100, 100, 100) : Color.FromArgb(120, 100, 100)), 20, 3));
		}

		[Fact]
		public void ColourRecordsNoPointWithinJumpRowsOfTheLast()
		{
			// the change at row 2 is skipped with Jump 3, and its colour taken as the one to compare with
			Bitmap bmp = Image(1, 10, (x, y) => y < 2 ? Color.White : Color.Red);
			Assert.Equal(new[] { 0 }, ColourRows(bmp, 20, 3));
			Assert.Equal(new[] { 0, 2 }, ColourRows(bmp, 20, 2));
		}

		[Fact]
		public void EdgeFollowsAnEdgeThatShiftsLeft()
		{
			EdgeDigitizer digitizer = new EdgeDigitizer(Image(40, 30, (x, y) => x < 30 - y / 3 ? Color.Black : Color.White), 30, 0);
			digitizer.ConvertPortion(100);
			// Rows 3 to 27 in steps of 3 on a 30-row image.
			Assert.Equal(9, digitizer.X_points.Count);
			for (int i = 0; i < digitizer.X_points.Count; i++)
				Assert.InRange(digitizer.X_points[i] - (30 - digitizer.Y_points[i] / 3), -1, 1);
		}

		[Fact]
		public void EdgeStartsWithinJumpOfTheSideAndStopsAtTheBottom()
		{
			// the edge runs down x = 1, so the colour left of it is read at x = 0, not at x = 1 - Jump
			EdgeDigitizer digitizer = new EdgeDigitizer(Image(20, 30, (x, y) => x < 1 ? Color.Black : Color.White), 1, 0);
			// Nine steps are done, fewer than the 100 asked for, so the count is returned.
			Assert.Equal(9, digitizer.ConvertPortion(100));
			Assert.All(digitizer.X_points, x => Assert.Equal(1, x));
			// Once finished, a call does nothing and returns 0.
			Assert.Equal(0, digitizer.ConvertPortion(100));
		}

		[Fact]
		public void ConvertPortionResumesAndReturnsFewerAtTheBottom()
		{
			ColorDigitizer digitizer = new ColorDigitizer(Image(1, 10, (x, y) => y < 6 ? Color.White : Color.Red), 0, 0);
			// Rows 0 to 3 are scanned, and only row 0, the first, is recorded.
			Assert.Equal(4, digitizer.ConvertPortion(4));
			Assert.Equal(new[] { 0 }, digitizer.Y_points);
			// Rows 4 to 7 are scanned; the red at row 6 lies 6 rows after the last point, beyond
			// Jump 3.
			Assert.Equal(4, digitizer.ConvertPortion(4));
			Assert.Equal(new[] { 0, 6 }, digitizer.Y_points);
			// Only rows 8 and 9 remain.
			Assert.Equal(2, digitizer.ConvertPortion(4));
			Assert.True(digitizer.IsCompleted);
		}
	}
}
