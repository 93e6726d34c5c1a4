using UnityEngine;

/// <summary>
/// Collider that blocks input to a tile; enabling it locks the tile, disabling it unlocks it.
/// </summary>
public class TutorialTileLayer : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The collider.
    /// </summary>
    Collider _collider;

    #endregion Variables

    #region External functions

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        _collider = GetComponent<Collider>();
    }

    #endregion External functions

    #region Public Methods

    /// <summary>
    /// Lock controller
    /// </summary>
    public void Lock()
    {
        if (_collider != null)
        {
            // Lock enables the collider and Unlock disables it, because an active collider catches
            // the touch before the tile.
            _collider.enabled = true;
        }
    }

    /// <summary>
    /// Unlock controller
    /// </summary>
    public void Unlock()
    {
        if (_collider != null)
        {
            _collider.enabled = false;
        }
    }

    #endregion Public Methods
}
