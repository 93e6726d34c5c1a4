/*
 * Base for components placed under a Character: MyCharacter finds the Character in the parents on
 * first use and caches it, and subclasses override the empty lifecycle hooks.
 */
using UnityEngine;

public class CharacterController : MonoBehaviour
{
    Character character;
    public Character MyCharacter
    {
        get
        {
            if (character == null)
            {
                character = GetComponentInParent<Character>();
            }
            return character;
        }
    }
    public virtual void Awake()
    {

    }

    public virtual void InitController()
    {

    }

    public virtual void DestroyController()
    {

    }
}
