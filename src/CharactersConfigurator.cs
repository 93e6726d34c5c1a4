/*
 * Holds character settings in one public field, set five pixels apart in Unity's Inspector.
 */
using UnityEngine;
using Core.Json;

public class CharactersConfigurator : AbstractConfigurator
{
    [Space(5)]
    public CharactersJson characters;
}
