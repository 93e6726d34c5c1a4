/*
 * Looks up a sprite by normalized name, searching sprites first and then BundlesSprites, and
 * returns the first match or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopAtlasLoader : MonoBehaviour
{
    [Space(5)]
    [Header("sprite list")]
    public Sprite[] sprites;
    public List<Sprite> BundlesSprites;

    public Sprite GetShopSpriteFromAtlas(string name)
    {
        string fixedName = ClearName(name);
        string nameToCompare;

        for (int i = 0; i < sprites.Length; i++)
        {
            nameToCompare = ClearName(sprites[i].name);
            if (nameToCompare == fixedName)
            {
                return sprites[i];
            }

        }

        // BundlesSprites may be null and is then skipped, while sprites is read without a check.
        if (BundlesSprites != null)
        {
            for (int i = 0; i < BundlesSprites.Count; i++)
            {
                nameToCompare = ClearName(BundlesSprites[i].name);
                if (nameToCompare == fixedName)
                {
                    return BundlesSprites[i];
                }

            }
        }

        return null;
    }



    /// <summary>
    /// Trims, lower-cases, then removes ".png", so " Gem.PNG " becomes "gem"; null or empty names
    /// give null.
    /// </summary>
    private string ClearName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        return name.Trim().ToLower().Replace(".png", string.Empty);
    }
}
