using ObnoNex.AppManager;
using UnityEngine;

/// <summary>
/// Script que maneja la carga de sprites de personajes
/// </summary>
public class PortraitAtlasLoader : MonoBehaviour
{
    #region Attributes

    /// <summary>
    /// Lista de sprites
    /// </summary>
    [Space(5)]
    [Header("sprite list")]
    public Sprite[] sprites;

    #endregion Attributes

    #region Logic Methods
    /// <summary>
    /// Metodo que obtiene el sprite de portrait
    /// </summary>
    /// <param name="name">Nombre del sprite a obtener</param>
    /// <returns>Sprite de portrait</returns>
    public Sprite GetPortraitSpriteFromAtlas(string name)
    {
        // Returns the first sprite whose name matches exactly, or null if none does.
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name == name)
            {
                return sprites[i];
            }
        }

        return null;
    }
    #endregion Logic Methods
}
