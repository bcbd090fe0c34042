/*
 * Turns a raster image into point lists by walking down from a start pixel. Digitizer holds its
 * own copy of the bitmap, a cursor and three parallel lists. ConvertPortion is called repeatedly:
 * each call does up to the given number of steps and resumes where the cursor was left, until
 * IsCompleted. ColorDigitizer moves one row at a time down a fixed column and records rows where
 * the colour changes. EdgeDigitizer moves Jump rows per step and shifts sideways to stay on a
 * boundary between two colours.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

#region DigiPlot

namespace Drarevia.DigiTaser {
public class Digitizer
{
	// a class to contain raster image files and convert them to raw data
	protected System.Drawing.Bitmap m_Bitmap;
	/// <summary>
	/// Cursor position; ColorDigitizer never changes Current_X, while EdgeDigitizer moves it to
	/// follow the edge.
	/// </summary>
	public int Current_X;
	public int Current_Y;
	/// <summary>
	/// Starts far outside 0..255, so the first pixel read can never count as similar to it.
	/// </summary>
	protected int prevR = -1000;
	protected int prevG = -1000;
	protected int prevB = -1000;
	/// <summary>
	/// ColorDigitizer compares each channel against it with exclusive bounds, while EdgeDigitizer
	/// compares it with a sum of squared differences, so the same value is much stricter there;
	/// ConvertPortion raises negative values to zero.
	/// </summary>
	public int Tolerance = 20;
	/// <summary>
	/// Rows: the minimum gap between recorded colour changes, or the vertical step of the edge
	/// tracer; ConvertPortion raises it to 1 if lower.
	/// </summary>
	public int Jump = 3;
	/// <summary>
	/// The three lists always grow together, so entry i of each describes one recorded point.
	/// </summary>
	public List<int> X_points = new List<int>();
	public List<int> Y_points = new List<int>();
	public List<string> Colors = new List<string>();
	
	public Digitizer(System.Drawing.Bitmap bmp,int X, int Y)
	{
		// Draws the caller's image into a new bitmap, so later changes to it do not affect the
		// scan.
		m_Bitmap = new System.Drawing.Bitmap(bmp);
		Current_X = X;
		Current_Y = Y;
	}

	public bool IsCompleted
	{
		get {
			return (Current_Y >= m_Bitmap.Height);
		}
	}
	
	public int CompletionPercent
	{
		get {
			// Can exceed 100 for EdgeDigitizer, whose last step overshoots the bottom; with 61
			// rows and Jump 3 it stops at row 63, giving 103.
			return (100*Current_Y)/(m_Bitmap.Height);
		}
	}



	public virtual int ConvertPortion(int amount)
	{		
		// The base class does no work and reports the full amount as done.
		return amount;
	}
}

public class ColorDigitizer : Digitizer
{
	public ColorDigitizer(System.Drawing.Bitmap bmp,int X, int Y)
		:base(bmp,X,Y)
	{
	}

	public override int ConvertPortion(int amount)
	{
		if(Jump < 1){Jump = 1;}
		if(Tolerance < 0){Tolerance = 0;}
		
		int count = 0;
		System.Drawing.Color c;
		while(count < amount)
		{
			if(IsCompleted)
			{
				return count;
			}
			
			c = m_Bitmap.GetPixel(Current_X,Current_Y);
			// The && short-circuits, so ResetColor runs only when the colour differs from the
			// remembered one.
			if(!CompareColor(c) && !ResetColor(c))
			{
				X_points.Add(Current_X);
				Y_points.Add(Current_Y);
				Colors.Add(ColorConverter.ColorTo_000_String(c));
			}
			
			count++;
			Current_Y++;
		}
		// Reached only when all steps ran without hitting the bottom.
		return amount;
	}

	private bool CompareColor(System.Drawing.Color c)
	{
		int r = System.Convert.ToInt32(c.R);
		int g = System.Convert.ToInt32(c.G);
		int b = System.Convert.ToInt32(c.B);
		// Bounds are exclusive: with a previous value of 100 and Tolerance 20, 119 is similar but
		// 120 is not. Tolerance 0 makes nothing similar.
		bool similar = (prevR - Tolerance)<r && r <(prevR + Tolerance);
		similar&=(prevG - Tolerance)<g && g <(prevG + Tolerance);
		similar&=(prevB - Tolerance)<b && b <(prevB + Tolerance);

		if(similar)
		{
			return true;
		}
		else
		{
			// A differing colour becomes the new reference whether or not it is then recorded.
			prevR = r;
			prevG = g;
			prevB = b;
			return false;
		}
	}

	private bool ResetColor(System.Drawing.Color c)
	{
		// The first change seen is always recorded.
		if(Y_points.Count <= 0)
		{
			prevR = System.Convert.ToInt32(c.R);
			prevG = System.Convert.ToInt32(c.G);
			prevB = System.Convert.ToInt32(c.B);
			return false;			
		}
		else if (Current_Y - Y_points[Y_points.Count-1] >= Jump)
		{
			// Recorded if it lies at least Jump rows below the last point; with the last point at
			// row 0 and Jump 3, a change at row 3 is kept and one at row 2 is not.
			return false;
		}
		else
		{
			// Too close: the point is skipped, but its colour still becomes the reference, so the
			// rows after it that keep that colour are not recorded either.
			prevR = System.Convert.ToInt32(c.R);
			prevG = System.Convert.ToInt32(c.G);
			prevB = System.Convert.ToInt32(c.B);
			return true;
		}
	}
}

public class EdgeDigitizer : Digitizer
{
	/// <summary>
	/// Colours expected Jump columns either side of the edge. They are sampled again at the start
	/// of each ConvertPortion call.
	/// </summary>
	public System.Drawing.Color leftColor = System.Drawing.Color.White;
	public System.Drawing.Color rightColor = System.Drawing.Color.White;
	
	public EdgeDigitizer(System.Drawing.Bitmap bmp,int X, int Y)
		:base(bmp,X,Y)
	{
	}

	public override int ConvertPortion(int amount)
	{
		if(Jump < 1){Jump = 1;}
		if(Tolerance < 0){Tolerance = 0;}
		if(IsCompleted)
		{
			return 0;
		}
		
		// get the color of the line we are tracing, from the nearest column inside the image
		leftColor = m_Bitmap.GetPixel(Math.Max(Current_X - Jump, 0),Current_Y);
		rightColor = m_Bitmap.GetPixel(Math.Min(Current_X + Jump, m_Bitmap.Width - 1),Current_Y);
		// The sampled row itself is never recorded, so each call's first point is Jump rows lower.
		Current_Y += Jump;
		
		int count = 0;
		while(count < amount)
		{
			if(IsCompleted)
			{
				return count;
			}
			
			// go to the left of the point to find the best shifted left match
			int bestShiftLeft = 0;
			int bestMatchLeft = Int32.MaxValue;
			// Stops at the nearest shift whose neighbours match, not at the closest colour match.
			// Columns 0 and Width-1 are skipped because both neighbours must exist.
			for(int shift = 0; shift >= -40; shift--)
			{
				if(Current_X + shift >= 1 && Current_X + shift < m_Bitmap.Width - 1)
				{
					System.Drawing.Color leftShiftLeft = m_Bitmap.GetPixel(Current_X+shift-1,Current_Y);
					System.Drawing.Color rightShiftLeft = m_Bitmap.GetPixel(Current_X+shift+1,Current_Y);
					int match =	ComputeMatch(leftShiftLeft,this.leftColor);
					match += ComputeMatch(rightShiftLeft,this.rightColor);
					// The sum covers both neighbours, so with Tolerance 20 a single channel may
					// differ by at most 4.
					if(match <= Tolerance)
					{
						bestShiftLeft = shift;
						bestMatchLeft = match;
						break;
					}
				}
			}
			
			// go to the right of the point to find the best shifted right match
			int bestShiftRight = 0;
			int bestMatchRight = Int32.MaxValue;
			for(int shift = 0; shift <= 40; shift++)
			{
				if(Current_X + shift >= 1 && Current_X + shift < m_Bitmap.Width - 1)
				{
					System.Drawing.Color leftShiftRight = m_Bitmap.GetPixel(Current_X+shift-1,Current_Y);
					System.Drawing.Color rightShiftRight = m_Bitmap.GetPixel(Current_X+shift+1,Current_Y);
					int match = ComputeMatch(leftShiftRight,this.leftColor);
					match += ComputeMatch(rightShiftRight,this.rightColor);
					if(match <= Tolerance)
					{
						bestShiftRight = shift;
						bestMatchRight = match;
						break;
					}
				}
			}
			
			// determine our shift and make it
			int finalShift;
			// If neither side matched, both values are Int32.MaxValue; the tie rule below then
			// gives shift 0, and the point is recorded at the unchanged column.
			if(bestMatchLeft <= bestMatchRight)
			{
				finalShift = bestShiftLeft;
			}
			else
			{
				finalShift = bestShiftRight;
			}
			
			// in the case of a tie, take the average shift
			if(bestMatchLeft == bestMatchRight)
			{
				// Integer division truncates toward zero: shifts of -3 and 2 give 0, and shifts of
				// -2 and 4 give 1.
				finalShift = (bestShiftLeft+bestShiftRight)/2;
			}
			Current_X += finalShift;
			
			// add points to our collection
			X_points.Add(Current_X);
			Y_points.Add(Current_Y);
			// An empty colour keeps Colors the same length as the point lists.
			Colors.Add("");
			
			// iterate
			count++;
			Current_Y += Jump;
		}
		return amount;
	}
	
		
	private int ComputeMatch(System.Drawing.Color c1, System.Drawing.Color c2)
	{
		// determine the amount two colors differ
		int r1 = System.Convert.ToInt32(c1.R);
		int g1 = System.Convert.ToInt32(c1.G);
		int b1 = System.Convert.ToInt32(c1.B);
		r1 -= System.Convert.ToInt32(c2.R);
		g1 -= System.Convert.ToInt32(c2.G);
		b1 -= System.Convert.ToInt32(c2.B);
		// The squared RGB distance is at most 3 × 255² = 195075, so it cannot overflow.
		int ans=r1*r1;
		ans+=g1*g1;
		ans+=b1*b1;
		return ans;
	}
	
}
}
#endregion DigiPlot
