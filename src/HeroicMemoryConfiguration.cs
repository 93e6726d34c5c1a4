/*
 * Serializable plain data record, so Unity can edit and save these fields in the Inspector; it
 * holds no logic of its own.
 */
using UnityEngine;

[System.Serializable]
public class HeroicMemoryConfiguration
{
		public string chapterName;
		public string progressionName;
		public int keysToUnlock;
		public int levelNumber;
		public bool canBuyWithHardCoins;
		public bool isFromOtherChapter;
		public bool disableClosing;
		public Transform mapAnchor;
		public Vector3 offset3D;
		public GameObject prefab;
}
