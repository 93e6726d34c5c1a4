using System;
using UnityEngine;
using System.IO;

	/// <summary>
	/// String helpers for URLs. The separator is always '/'.
	/// </summary>
	public static class PathUtils
	{
		
		public static string AddProtocolPrefix(ProtocolType protocol, string _path)
		{
			string path = _path;

			// Any other protocol value returns the path unchanged.
			switch (protocol)
			{
			case ProtocolType.FILE:
				path = "file://" + path;
				break;
			case ProtocolType.FTP:
				path = "ftp://" + path;
				break;
			case ProtocolType.HTTP:
				path = "http://" + path;
				break;
			case ProtocolType.HTTPS:
				path = "https://" + path;
				break;
			}

			return path;
		}
		
		/**
	 	* Returns the path of a url
	 	* This is similar to System.IO.*, but for urls
	 	*/
	    public static string GetUrlPath(string fullPath)
	    {
	        if (fullPath == null || fullPath == "")
	        {
	            return null;
	        }
	        // Returns everything before the last '/', without it. For example, "a/b/c.png" gives
	        // "a/b".
	        return fullPath.Substring(0, Math.Max(0, fullPath.LastIndexOf("/")));
	    }
	
		/**
	 	* Returns the filename of the path
	 	* This is similar to System.IO.*, but for urls
	 	*/
	    public static string GetFileName(string fullPath)
	    {
	        if (fullPath == null || fullPath == "")
	        {
	            return null;
	        }
	        return Path.GetFileName(fullPath);
	    }
		
		public static string CombineUrl(string path1, string path2)
		{
			// Joins with a single '/' and does not merge separators. For example, "a/" and "b"
			// give "a//b".
			return path1 + "/" + path2;
		}

	}
