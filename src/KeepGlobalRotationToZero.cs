using UnityEngine;

/// <summary>
/// Has an empty Update, so it currently leaves rotation unchanged.
/// </summary>
public class KeepGlobalRotationToZero : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
    }
}
