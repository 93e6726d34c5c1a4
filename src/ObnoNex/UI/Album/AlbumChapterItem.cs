/*
 * Fills one album chapter card by setting the localized chapter title, loading the background, and
 * then cloning a character template into the chapter container once for each character entry. Each
 * clone copies the template's position, size and scale, is initialized with its data, and is
 * linked back to that data.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Album
{
	public class AlbumChapterItem : MonoBehaviour
	{
		[Header("References")]
		public Image backgroundImage;
		public TextMeshProUGUI chapterText;

		[Header("Containers")]
		public RectTransform chapterItems;

		private const string BACKGROUND_KEY = "SW_Album_Background_{0}";

		public void InitComponent(AlbumPopupWindowLogic.AlbumChapterInfo albumChapterInfo, GameObject characterGo)
		{
			chapterText.text = Singleton<DordaTo>.Instance.localization.Get(albumChapterInfo.chapter);
			// For example, chapter "c1" yields the key "SW_Album_Background_c1".
			string bgKey = string.Format(BACKGROUND_KEY, albumChapterInfo.chapter);
			if (albumChapterInfo.isExcluded)
			{
				backgroundImage.sprite = Resources.Load<Sprite>(bgKey);
			}
			else
			{
				// The sprite is set later, when the bundle load calls back, and covers the whole
				// texture with a centered pivot.
				Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<Texture2D>(albumChapterInfo.bundle, bgKey, delegate(Texture2D sprite)
				{
					backgroundImage.sprite = Sprite.Create(sprite, new Rect(0.0f, 0.0f, sprite.width, sprite.height), new Vector2(0.5f, 0.5f));
				});
			}
			
			foreach (AlbumCharacterData albumCharacterData in albumChapterInfo.albumCharacterDataList)
			{
				GameObject aux = Instantiate(characterGo, chapterItems);
				(aux.transform as RectTransform).anchoredPosition3D = (characterGo.transform as RectTransform).anchoredPosition3D;
				(aux.transform as RectTransform).sizeDelta = (characterGo.transform as RectTransform).sizeDelta;
				aux.transform.localScale = (characterGo.transform as RectTransform).localScale;
				AlbumCharacterItem albumCharacterItem = aux.GetComponent<AlbumCharacterItem>();
				albumCharacterItem.InitComponent(albumCharacterData, characterGo.transform);
				// Storing the item on its data lets code holding the data reach the card.
				albumCharacterData.albumCharacterItem = albumCharacterItem;
			}
		}
	}
}
