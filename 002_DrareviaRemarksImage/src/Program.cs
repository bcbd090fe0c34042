/*
 * Draws the lines of a text file onto a white bitmap of a given size, frames it with a one-pixel
 * black border and saves it in a format picked from the output file's extension. Main parses the
 * arguments, draws at most 100 lines and then hands the bitmap to Save. Any exception, including
 * one thrown by Save, makes Main return -1; on success it returns the image height.
 */
using System;
using System.Drawing;
using System.IO;


namespace Drarevia.Remarks_Image
{
    class Program
    {
        static int Main(string[] args)
        {
            // Four arguments are required: output path, input path, width and height, so three or
            // fewer prints usage and fails.
            if (args.Length <= 3)
            {
                Console.WriteLine("Usage: Remarks_Image file_name input_text X Y");
                Console.WriteLine("Where :");
                Console.WriteLine("  file_name - output file name");
                Console.WriteLine("  input - input file (ASCII) with remarks");
                Console.WriteLine("  X - image Width");
                Console.WriteLine("  Y - image Height");
                return -1;
            }

            // Declared outside the try so the finally block can close whichever of them was opened
            // before a failure.
            FileStream fr = null;
            StreamReader sr = null;

            try
            {
                // A non-numeric width or height throws here, which is caught below and returns -1.
                int X = Convert.ToInt32(args[2]);
                int Y = Convert.ToInt32(args[3]);

                Bitmap bitMap = new Bitmap(X, Y);
                fr = File.Open(args[1], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                sr = new StreamReader(fr);

                Graphics graph = Graphics.FromImage(bitMap);

                graph.Clear(Color.White);   // Flood white

                Font drawFont = new Font(FontFamily.GenericSansSerif, 12);
                Pen blackPen = new Pen(Color.Black, 1);
                // The first line starts one font height below the top edge; for a height of 19 the
                // lines land at y = 19, 38, 57 and so on.
                float hi = drawFont.Height;
                int n = 0;


                while (true)
                {
                    String sline = sr.ReadLine();
                    if (sline == null)
                        break;
                    
                    sline = sline.Replace("\n", "");
                    sline = sline.Replace("\r", "");
                    graph.DrawString(sline, drawFont, Brushes.Black, 12, hi);
                    hi += drawFont.Height;
                    n++;
                    // The cap counts lines, not space, so lines falling past the bitmap's bottom
                    // edge are simply clipped.
                    if (n >= 100)
                        break;
                }
                // Subtracting one keeps the right and bottom edges inside the bitmap; with X = 200
                // the right edge sits at x = 199.
                graph.DrawRectangle(blackPen, 0, 0, X - 1, Y - 1);
                graph.Dispose();
                Save(bitMap, args[0]);
                bitMap.Dispose();
                return Y;
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                if (sr != null)
                    sr.Close();

                if (fr != null)
                    fr.Close();
            }
        } // Main

        static void Save(Bitmap bmp, String Destination)
        {

            FileInfo fileInfo = new FileInfo(Destination);

            // Lower-casing makes the match case-insensitive, so ".PNG" selects PNG as well.
            switch (fileInfo.Extension.ToLower())
            {
                case ".png":
                    bmp.Save(Destination, System.Drawing.Imaging.ImageFormat.Png);
                    break;

                case ".tiff":
                case ".tif":
                    bmp.Save(Destination, System.Drawing.Imaging.ImageFormat.Tiff);
                    break;

                case ".jpeg":
                case ".jpg":
                    bmp.Save(Destination, System.Drawing.Imaging.ImageFormat.Jpeg);
                    break;

                case ".bmp":
                    bmp.Save(Destination, System.Drawing.Imaging.ImageFormat.Bmp);
                    break;

                case ".emf":
                    bmp.Save(Destination, System.Drawing.Imaging.ImageFormat.Emf);
                    break;

                case ".gif":
                    bmp.Save(Destination, System.Drawing.Imaging.ImageFormat.Gif);
                    break;

                case ".wmf":
                    bmp.Save(Destination, System.Drawing.Imaging.ImageFormat.Wmf);
                    break;

                // An unrecognised or missing extension writes no file, and Main reports a failure.
                default:
                    throw new ArgumentException("Unrecognised image file extension", "Destination");
            }
        }
    }
}
