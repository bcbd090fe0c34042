/*
 * Tests the Remarks_Image program by loading that assembly by name and calling its entry point as
 * a command line would. The arguments are the output file, the text file, then width and height.
 * Both tests write into one temporary directory per class and rewrite the three-line input file
 * whenever it is needed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Xunit;

namespace Drarevia.Tests
{
	/// <summary>
	/// Runs Remarks_Image through its entry point, with the arguments a user would give.
	/// </summary>
	public class RemarksImageTests
	{
		private static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "remarks_" + Guid.NewGuid().ToString("N"))).FullName;

		private static int Run(params string[] args)
		{
			// The entry point is static, so no target object is passed; it must return an int or
			// the cast throws.
			return (int)Assembly.Load("Remarks_Image").EntryPoint.Invoke(null, new object[] { args });
		}

		private static string Remarks()
		{
			string input = Path.Combine(Dir, "remarks.txt");
			File.WriteAllLines(input, new[] { "First remark", "Second remark", "Third remark" });
			return input;
		}

		[Fact]
		public void DrawsTheLinesIntoAnImageOfTheGivenSize()
		{
			string output = Path.Combine(Dir, "out.png");
			// A successful run returns 300 here, the height that was given.
			Assert.Equal(300, Run(output, Remarks(), "400", "300"));
			using (Bitmap bmp = new Bitmap(output))
			{
				Assert.Equal(new Size(400, 300), bmp.Size);
				Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(200, 250).ToArgb());
				// Corner pixels are black and the middle is white; the text is expected as dark
				// pixels near the top left.
				Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(399, 299).ToArgb());
				int dark = 0;
				for (int x = 12; x < 200; x++)
					for (int y = 15; y < 80; y++)
						if (bmp.GetPixel(x, y).GetBrightness() < 0.5f)
							dark++;
				Assert.True(dark > 100, dark + " dark pixels where the text is drawn");
			}
		}

		[Fact]
		public void ErrorPaths()
		{
			StringWriter console = new StringWriter();
			TextWriter old = Console.Out;
			// Output is captured to check the usage message, then restored in finally so a failed
			// assert does not leave other tests writing into this writer.
			Console.SetOut(console);
			try
			{
				Assert.Equal(-1, Run("out.png", Remarks(), "400"));
			}
			finally
			{
				Console.SetOut(old);
			}
			Assert.Contains("Usage: Remarks_Image", console.ToString());

			string missing = Path.Combine(Dir, "missing.png");
			// A missing text file fails with -1 and leaves no image behind.
			Assert.Equal(-1, Run(missing, Path.Combine(Dir, "none.txt"), "400", "300"));
			Assert.False(File.Exists(missing));

			string unknown = Path.Combine(Dir, "out.xyz");
			// An unrecognised extension also fails without creating the file.
			Assert.Equal(-1, Run(unknown, Remarks(), "400", "300"));
			Assert.False(File.Exists(unknown));
		}
	}
}
