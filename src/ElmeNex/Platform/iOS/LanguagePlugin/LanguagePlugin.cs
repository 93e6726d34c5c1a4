/*
 * Exposes the system language reported by Unity's Application.systemLanguage, read on each access.
 */
using UnityEngine;

namespace ElmeNex.Platform.iOS.LanguagePlugin 
{
	public class LanguagePlugin : MonoBehaviour
	{
	
		public static SystemLanguage Language
		{
			get { return Application.systemLanguage; }
		}
	}
}
