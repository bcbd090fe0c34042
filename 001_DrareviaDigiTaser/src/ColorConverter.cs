namespace Drarevia.DigiTaser {
/// <summary>
/// Writes a colour as its R, G and B, three digits each: pure red gives "255000000".
/// </summary>
public static class ColorConverter
{
	public static string ColorTo_000_String(System.Drawing.Color c)
	{
		return c.R.ToString("000") + c.G.ToString("000") + c.B.ToString("000");
	}
}
}
