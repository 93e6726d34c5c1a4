/*
 * Marker property attribute with no members, placed on CharacterInfo.actionType.
 */
using UnityEngine;

public class CharacterSerializerAttribute : PropertyAttribute
{
}
