/*
 * Holds plain per-character album data: display names, chapter, unlock state, level and XP, and a
 * link to its item.
 */
namespace ObnoNex.UI.Album{
	public class AlbumCharacterData
	{
		public string name;
		public string nameToShow;

		public string chapter;

		public string textForActivate;
		
		public IconState iconState;

		public int level;

		public int currentXP;
		public int totalXP;
		
		public AlbumCharacterItem albumCharacterItem;
		public enum IconState
		{
			unlocked,
			locked,
			unknown
		}
		
		/// <summary>
		/// Starts locked at level 0 with no XP; textForActivate and albumCharacterItem stay null.
		/// </summary>
		public AlbumCharacterData()
		{
			name = string.Empty;
			nameToShow = string.Empty;
			chapter = string.Empty;
			iconState = IconState.locked;
			level = 0;
			currentXP = 0;
			totalXP = 0;
		}
	}
}
