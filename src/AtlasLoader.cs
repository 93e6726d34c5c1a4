using UnityEngine;

/// <summary>
/// The sprite atlases of the game (Resources Game/Thumbnails/AtlasLoader): the tile and goal art of the board,
/// the UI art (reward icons), and the custom atlas of the current map that DordaTo swaps in on each map
/// change (customSprites). Sprites are found by name without regard to case, surrounding spaces or a
/// ".png" suffix, so "Gem.png" and " gem" find the same sprite.
/// </summary>
public class AtlasLoader : MonoBehaviour
{
    [Space(5)]
    [Header("sprite lists")]
    public Sprite[] gameSprites;
    public Sprite[] uiSprites;
    /// <summary>
    /// The current map's own versions of game sprites; they win over gameSprites of the same name.
    /// </summary>
    public Sprite[] customSprites;

    /// <summary>
    /// A board sprite: the current map's custom one if it has it, else the common one, else null.
    /// </summary>
    public Sprite GetGameSpriteFromAtlas(string name)
    {
        Sprite sprite = FindSprite(customSprites, name);
        return sprite != null ? sprite : FindSprite(gameSprites, name);
    }

    /// <summary>
    /// A UI sprite, or null when the UI atlas does not hold it.
    /// </summary>
    public Sprite GetUISpriteFromAtlas(string name)
    {
        return FindSprite(uiSprites, name);
    }

    private Sprite FindSprite(Sprite[] sprites, string name)
    {
        string fixedName = ClearName(name);
        if (sprites == null || fixedName == null)
        {
            return null;
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i] != null && ClearName(sprites[i].name) == fixedName)
            {
                return sprites[i];
            }
        }
        return null;
    }

    private string ClearName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        return name.Trim().ToLower().Replace(".png", string.Empty);
    }
}
