using UnityEngine;
/// <summary>
/// Static class with string extension methods 
/// </summary>
public static class StringExtensions 
{
	/// <summary>
	/// Unescapes XML.
	/// </summary>
	/// <returns>The XML.</returns>
	/// <param name="s">S.</param>
	public static string UnescapeXML(this string s) 
	{
		if (string.IsNullOrEmpty(s))
			return s;
		
		var s2 = s;
		s2 = s2.Replace("&apos;", "'");
		s2 = s2.Replace("&quot;", "\"");
		s2 = s2.Replace("&gt;", ">");
		s2 = s2.Replace("&lt;", "<");
		// &amp; is replaced last, so "&amp;lt;" becomes the literal "&lt;" and is not unescaped
		// again to "<".
		s2 = s2.Replace("&amp;", "&");
		return s2;
	}
}
