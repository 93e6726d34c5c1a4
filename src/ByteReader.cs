using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System;

public class ByteReader
{
	byte[] mBuffer;
	int mOffset = 0;

	public ByteReader(byte[] bytes)
	{
		mBuffer = bytes;
	}

	/// <summary>
	/// Instance the byte reader by loading the specified file.
	/// </summary>

	public ByteReader(TextAsset asset)
	{
		mBuffer = asset.bytes;
	}

	/// <summary>
	/// Whether the buffer has more readable data.
	/// </summary>

	public bool canRead { get { return (mBuffer != null && mOffset < mBuffer.Length); } }

	/// <summary>
	/// Convert a part of the array of bytes into a string.
	/// </summary>

	static string ReadLine (byte[] buffer, int start, int count)
	{
		return System.Text.Encoding.UTF8.GetString(buffer, start, count);
	}

	/// <summary>
	/// Read a single line from the buffer.
	/// </summary>

	public string ReadLine ()
	{
		return ReadLine(true);
	}

	/// <summary>
	/// Read a single line from the buffer.
	/// </summary>

	public string ReadLine (bool skipEmptyLines)
	{
		// Throws if the buffer is null; check canRead first.
		int max = mBuffer.Length;

		// Skip empty characters
		if (skipEmptyLines)
		{
			while (mOffset < max && mBuffer[mOffset] < 32) ++mOffset;
		}

		// Find the end of the line
		int end = mOffset;

		if (end < max)
		{
			for (; ; ++end)
			{
				if (end == max) break;
				int ch = (int)mBuffer[end];
				if (ch == '\n' || ch == '\r') break;
			}

			string line = ReadLine(mBuffer, mOffset, end - mOffset);
			// Skips one terminator only, so a "\r\n" pair leaves the '\n' for the next call, where
			// it is skipped as an empty line when skipEmptyLines is true.
			mOffset = end + 1;
			return line;
		}
		mOffset = max;
		return null;
	}

	/// <summary>
	/// Assume that the entire file is a list of key = value pairs.
	/// </summary>

	public Dictionary<string, string> ReadDictionary ()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		char[] separator = new char[] { '=' };

		while (canRead)
		{
			string line = ReadLine();
			if (line == null) break;
			// Lines starting with "//" are comments. Only the first '=' splits, so values may
			// contain '='; a later duplicate key overwrites the earlier one.
			if (line.StartsWith("//")) continue;

			string[] split = line.Split(separator, 2, System.StringSplitOptions.RemoveEmptyEntries);

			if (split.Length == 2)
			{
				string key = split[0].Trim();
				// A literal backslash-n in the text becomes a real newline.
				string val = split[1].Trim().Replace("\\n", "\n");
				dict[key] = val;
			}
		}
		return dict;
	}

	/// <summary>
	/// Read a single CSV entry.
	/// </summary>

	public BetterList<string> ReadCSV ()
	{
		BetterList<string> list = new BetterList<string>();
		string line = string.Empty;
		bool insideQuotes = false;
		int wordStart = 0;

		while (canRead)
		{
			if (insideQuotes)
			{
				// Inside quotes empty lines are kept, since they are part of the field.
				string ln = ReadLine(false);
				if (ln == null) return null;

				ln = ln.Replace("\\n", "\n");
				line = line + "\n" + ln;
				// wordStart still marks the start of the quoted field, so scanning resumes from
				// there.
			}
			else
			{
				line = ReadLine(true);
				if (line == null) return null;
				line = line.Replace("\\n", "\n");
				wordStart = 0;
			}

			for (int i = wordStart, imax = line.Length; i < imax; ++i)
			{
				char ch = line[i];

				if (ch == ',')
				{
					if (!insideQuotes)
					{
						list.Add(line.Substring(wordStart, i - wordStart));
						wordStart = i + 1;
					}
				}
				else if (ch == '"')
				{
					if (insideQuotes)
					{
						// A closing quote at line end ends the row; doubled quotes "" become one
						// quote.
						if (i + 1 >= imax)
						{
							list.Add(line.Substring(wordStart, i - wordStart).Replace("\"\"", "\""));
							return list;
						}
						else if (line[i + 1] != '"')
						{
							list.Add(line.Substring(wordStart, i - wordStart).Replace("\"\"", "\""));
							insideQuotes = false;

							if (line[i + 1] == ',')
							{
								++i;
								wordStart = i + 1;
							}
						}
						else ++i;
					}
					else
					{
						wordStart = i + 1;
						insideQuotes = true;
					}
				}
			}

			// A trailing unquoted field is added; while still inside quotes, keep reading lines.
			if (wordStart < line.Length)
			{
				if (insideQuotes) continue;
				list.Add(line.Substring(wordStart, line.Length - wordStart));
			}
			return list;
		}
		return null;
	}
}
