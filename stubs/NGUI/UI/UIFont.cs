// Stands in for NGUI 2.x UIFont: a bitmap font; measures text with fixed glyph widths (half an em for ASCII, one for the rest).
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None
	}

	static UIFont sDefault;

	[SerializeField] int mSize = 24;

	public int size
	{
		get { return mSize; }
		set { mSize = value; }
	}

	// The font a label uses when none was given.
	public static UIFont sGetDefault ()
	{
		if (sDefault == null)
		{
			GameObject go = new GameObject("NGUI Default Font");
			Object.DontDestroyOnLoad(go);
			sDefault = go.AddComponent<UIFont>();
		}
		return sDefault;
	}

	// Printed size in ems (x: widest line, y: line count), as NGUI gives it: multiply by the label's scale for pixels.
	public Vector2 CalculatePrintedSize (string text, bool encoding, SymbolStyle symbolStyle)
	{
		// The symbolStyle argument is ignored here, while NGUI's font measures symbols by their
		// sprites when the style asks.
		return sMeasure(text, encoding, 0f);
	}

	public static Vector2 sMeasure (string text, bool encoding, float wrapWidth)
	{
		if (string.IsNullOrEmpty(text)) return new Vector2(0f, 0f);
		float maxX = 0f, x = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '\n')
			{
				if (x > maxX) maxX = x;
				x = 0f;
				++lines;
				continue;
			}
			if (encoding && c == '[')
			{
				int skip = sColorTagLength(text, i);
				if (skip > 0) { i += skip - 1; continue; }
			}
			float w = (c < 128) ? 0.5f : 1f;
			if (wrapWidth > 0f && x > 0f && x + w > wrapWidth)
			{
				if (x > maxX) maxX = x;
				x = 0f;
				++lines;
			}
			x += w;
		}
		if (x > maxX) maxX = x;
		return new Vector2(maxX, lines);
	}

	// Length of an NGUI colour tag ([rrggbb] or [-]) starting at i, or 0.
	static int sColorTagLength (string text, int i)
	{
		if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']') return 3;
		if (i + 7 < text.Length && text[i + 7] == ']')
		{
			for (int k = 1; k <= 6; ++k)
				if (!System.Uri.IsHexDigit(text[i + k])) return 0;
			return 8;
		}
		return 0;
	}
}
