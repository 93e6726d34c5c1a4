using UnityEngine;

/// <summary>
/// This class stores preview support information.
/// </summary>
public class CameraPathPreviewSupport
{
	/// <summary>
	/// Always reports preview support, with empty explanatory text.
	/// </summary>
	public static bool previewSupported
	{
		get{ return true; }
	}
	public static string previewSupportedText
	{
		get{ return string.Empty; }
	}
}
