using UnityEngine;

/// <summary>
/// The custom game atlas of one map (Resources Custom_Game_Atlas, or the map's bundle
/// textures/atlas/game/&lt;map&gt;); DordaTo hands its sprites to AtlasLoader.customSprites.
/// </summary>
public class CustomAtlasGameLoader : MonoBehaviour
{
    [Space(5)]
    [Header("sprite list")]
    public Sprite[] sprite;
}
