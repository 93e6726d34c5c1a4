using UnityEngine;

/// <summary>
/// Put beside a renderer of a character or background actor to tell the layout which layer it takes
/// while a power-up is selected: customLayer (Foreground when empty), or none when
/// keepInCurrentLayer is set.
/// </summary>
public class RendererRules : MonoBehaviour
{
    public bool keepInCurrentLayer = false;
    public string customLayer;
}
