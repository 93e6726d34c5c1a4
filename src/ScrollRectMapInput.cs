/*
 * Stops the map from taking input while the pointer is over this scroll area or dragging it.
 * Pointer enter and drag begin call MapFSM.DisableInput with this component, and pointer exit and
 * drag end call EnableInput. Nothing happens when no MapFSM existed at Start.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using UnityEngine.EventSystems;
using ObnoNex.Maps;

public class ScrollRectMapInput : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler 
{
    #region  private properties
    /// <summary>
    /// Set only in Start, when a MapFSM instance is valid; while it is false, locking and unlocking
    /// do nothing.
    /// </summary>
    private bool ready;
    /// <summary>
    /// Keeps DisableInput and EnableInput paired. A pointer enter followed by a drag start disables
    /// input once, and the first exit or drag end enables it again.
    /// </summary>
    private bool mapInputLocked;
    #endregion

    #region unity hooks
	private void Start () 
	{
        if (Singleton<MapFSM>.IsInstanceValid)
        {
            ready = true;
        }
	}
    #endregion

    #region event implementation
    public void OnBeginDrag(PointerEventData data)
    {
       LockMapInput();
    }

    public void OnEndDrag(PointerEventData data)
    {
        UnlockMapInput();
    }
    #endregion

    #region point event implementation
    public void OnPointerEnter(PointerEventData eventData)
    {
        LockMapInput();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        UnlockMapInput();
    }
    #endregion
    #region  private methods
    private void LockMapInput()
    {
        if (!ready || mapInputLocked)
        {
            return;
        }

        Singleton<MapFSM>.Instance.DisableInput(this);

        mapInputLocked = true;
    }

    private void UnlockMapInput()
    {
        if (!ready || !mapInputLocked)
        {
            return;
        }

        Singleton<MapFSM>.Instance.EnableInput(this);

        mapInputLocked = false;
    }
    #endregion
}
