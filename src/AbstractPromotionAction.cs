/*
 * Base component for promotion actions, each configured from promotion data through InitComponent.
 */
using Core.Json;
using UnityEngine;

public abstract class AbstractPromotionAction : MonoBehaviour
{   
    public abstract void InitComponent(SwrvePromotionJson _promotion);
}
