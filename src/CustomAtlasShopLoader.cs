using UnityEngine;

/// <summary>
/// The shop art of a promotion (CustomShopAtlas, in Resources or the promotion's bundle); PromotionsController
/// adds each sprite to the shop atlas.
/// </summary>
public class CustomAtlasShopLoader : MonoBehaviour
{
    [Space(5)]
    [Header("sprite list")]
    public Sprite[] sprite;
}
