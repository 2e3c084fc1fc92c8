using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers: re-parenting, JSON string escaping, decoding of the server's message groups,
/// PlayerPrefs wrappers, colours and links.
/// </summary>
public static class DomUtils
{
	// Keywords of the message groups. Keyword i travels as U+0001 followed by (char)('A' + i).
	private static string[] pKeywords = new string[] {
		"\"message\"", "\"jsonData\"", "\"playerIndex\"", "\"area\"", "\"name\"", "\"card\"", "\"cards\"",
		"\"supplyDeck\"", "\"source\"", "\"destination\"", "\"target\""
	};
	private const char KEYWORD_MARK = '\u0001';

	/// <summary>
	/// Puts child under parent, keeping its place on screen, as the last sibling so it draws on top.
	/// </summary>
	public static void AddParentLast(Transform child, Transform parent)
	{
		child.SetParent(parent);
		child.SetAsLastSibling();
	}

	/// <summary>
	/// Escapes text for a JSON string literal: backslashes, control characters and, unless
	/// escapeQuotes is false, double quotes.
	/// </summary>
	public static string cleanForJSON(string s, bool escapeQuotes = true)
	{
		if (string.IsNullOrEmpty(s))
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder(s.Length + 4);
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			switch (c)
			{
				case '\\': sb.Append("\\\\"); break;
				case '"':
					if (escapeQuotes) sb.Append("\\\"");
					else sb.Append(c);
					break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ')
					{
						sb.Append("\\u" + ((int)c).ToString("x4"));
					}
					else
					{
						sb.Append(c);
					}
					break;
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// base64 text -> gunzip -> UTF-8 text.
	/// </summary>
	public static string decompressString(string compressed)
	{
		byte[] gzipped = Convert.FromBase64String(compressed);
		using (MemoryStream output = new MemoryStream())
		{
			using (GZipStream gzip = new GZipStream(new MemoryStream(gzipped), CompressionMode.Decompress))
			{
				gzip.CopyTo(output);
			}
			return Encoding.UTF8.GetString(output.ToArray());
		}
	}

	/// <summary>
	/// Puts each keyword back where its two-character mark stands. A mark with no keyword behind
	/// it is left as it is.
	/// </summary>
	public static string decompressKeywords(string s)
	{
		if (s.IndexOf(KEYWORD_MARK) < 0)
		{
			return s;
		}

		StringBuilder sb = new StringBuilder(s.Length * 2);
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] == KEYWORD_MARK && i + 1 < s.Length)
			{
				int index = s[i + 1] - 'A';
				if (index >= 0 && index < pKeywords.Length)
				{
					sb.Append(pKeywords[index]);
					i++;
					continue;
				}
			}
			sb.Append(s[i]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Place and tilt of card index of count in a fan, with the arc of the hand (CardZoneHand):
	/// up to five cards sit width / 2 apart, more share the same span, so every centre stays
	/// within width of the middle. Each step turns the card 10 degrees.
	/// </summary>
	public static DataCardFan getDataFan(int index, int count, int width)
	{
		int maxCard = 5;
		float offsetX = width * 0.5f;
		float fanR = offsetX * maxCard * 0.5f;
		float centerOffset = offsetX * 0.5f * (count - 1);
		float step = offsetX;
		if (count > maxCard)
		{
			centerOffset = offsetX * 0.5f * (maxCard - 1);
			step = centerOffset * 2f / (count - 1);
		}

		float diffX = step * index - centerOffset;
		float fanAngleOffset = diffX * 10f / offsetX;
		float fanX = fanR * Mathf.Sin(fanAngleOffset / 360f * 2f * Mathf.PI);
		float fanY = fanR * Mathf.Cos(fanAngleOffset / 360f * 2f * Mathf.PI);
		fanY += fanAngleOffset / 180f * offsetX;

		DataCardFan fan = new DataCardFan();
		// fanR is taken off so the middle card sits at the origin.
		fan.pPos = new Vector3(fanX, fanY - fanR, 0);
		fan.pRot = new Vector3(0, 0, -fanAngleOffset);
		return fan;
	}

	/// <summary>
	/// Platform name sent at login; this client is the Android build (its asset bundles and
	/// analytics platform are Android's).
	/// </summary>
	public static string getPlatform()
	{
		return Platform.Android.ToString();
	}

	public static string getPrefString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void setPrefString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static int getPrefInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void setPrefInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float getPrefFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void setPrefFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	/// <summary>
	/// "#rrggbb" or "#rrggbbaa" (the "#" may be left out); alpha is opaque when not given.
	/// </summary>
	public static Color hexToColor(string hex)
	{
		hex = hex.TrimStart('#');
		byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		byte a = 255;
		if (hex.Length >= 8)
		{
			a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
		}
		return new Color32(r, g, b, a);
	}

	public static void openUrl(string url)
	{
		Application.OpenURL(url);
	}

	public static string trimTrailingWhitespacesAndNewlines(string s)
	{
		if (s == null)
		{
			return null;
		}
		return s.TrimEnd();
	}
}
