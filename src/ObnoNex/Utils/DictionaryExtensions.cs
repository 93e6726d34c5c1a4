using System.Collections.Generic;

namespace ObnoNex.Utils
{
	/// <summary>
	/// The JSON readers write RenneZoUtils.TryGetValue as a call on the dictionary itself
	/// (data.TryGetValue("speed", 10f)); this hands those calls on to it.
	/// </summary>
	public static class DictionaryExtensions
	{
		public static T TryGetValue<T>(this Dictionary<string, object> obj, string key, T defaultValue)
		{
			return RenneZoUtils.TryGetValue(obj, key, defaultValue);
		}
	}
}
