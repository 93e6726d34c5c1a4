/*
 * Decorates a cage panel's edges, corners and centre with one randomly chosen object per group,
 * and the groups used depend on the panel's size. Enabling or disabling a decorator also moves it
 * under the panel graphic and puts it one sorting order above it. When that panel dies, every
 * decorator's tk2dSprite is lifted above the panel's sorting order.
 */
using UnityEngine;
using System.Collections;

public class PanelDecorator : MonoBehaviour
{
    public CagePanel panel;
    public GameObject[] upperDecorators;
    public GameObject[] downDecorators;
    public GameObject[] leftDecorators;
    public GameObject[] rightDecorators;
    public GameObject[] ulDecorators;
    public GameObject[] urDecorators;
    public GameObject[] dlDecorators;
    public GameObject[] drDecorators;
    public GameObject[] centerDecorators;

    /// <summary>
    /// Waits frame by frame until a panel is assigned and reports IsInit, as hiding and decorating
    /// use its renderer; everything is then hidden so only the pieces chosen in Decorate stay visible.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        CagePanel.OnDie += HandleOnDie;

        while (panel == null || panel.IsInit == false)
        {
            yield return null;
        }

        DisableAll();

        Decorate();
    }

    protected virtual void OnDestroy()
    {
        CagePanel.OnDie -= HandleOnDie;
    }

    /// <summary>
    /// CagePanel.OnDie is static, so every decorator receives every panel's death and ignores the
    /// ones that are not its own.
    /// </summary>
    protected void HandleOnDie(CagePanel _panel)
    {
        if (panel != _panel)
        {
            return;
        }

        int newSortingOrder = panel.SortingOrder + 1;

        SetSortingOrder(newSortingOrder, upperDecorators);
        SetSortingOrder(newSortingOrder, downDecorators);
        SetSortingOrder(newSortingOrder, leftDecorators);
        SetSortingOrder(newSortingOrder, rightDecorators);
        SetSortingOrder(newSortingOrder, ulDecorators);
        SetSortingOrder(newSortingOrder, urDecorators);
        SetSortingOrder(newSortingOrder, dlDecorators);
        SetSortingOrder(newSortingOrder, drDecorators);
        SetSortingOrder(newSortingOrder, centerDecorators);
    }

    /// <summary>
    /// Null entries and objects without a tk2dSprite are skipped.
    /// </summary>
    protected void SetSortingOrder(int sortingOrder, GameObject[] array)
    {
        tk2dSprite tk2dSprite;

        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == null)
            {
                continue;
            }

            tk2dSprite = array[i].GetComponent<tk2dSprite>();

            if (tk2dSprite != null)
            {
                tk2dSprite.SortingOrder = sortingOrder;
            }

            tk2dSprite = null;
        }
    }


    /// <summary>
    /// Top and bottom need width 4 or more, left and right need height 4 or more, upper-right and
    /// lower-left need width 2 or more, and the centre needs both at 4 or more. Upper-left and
    /// lower-right are always used. For example, a 3 by 5 panel gets the sides and all four corners
    /// but no top, bottom or centre.
    /// </summary>
    protected virtual void Decorate()
    {
        if (panel.HorizontalSize >= 4)
        {
            DecorateArray(upperDecorators);
            DecorateArray(downDecorators);
        }

        if (panel.VerticalSize >= 4)
        {
            DecorateArray(leftDecorators);
            DecorateArray(rightDecorators);
        }

        DecorateArray(ulDecorators);
        DecorateArray(drDecorators);

        if (panel.HorizontalSize >= 2)
        {
            DecorateArray(urDecorators);
            DecorateArray(dlDecorators);
        }

        if (panel.VerticalSize >= 4 && panel.HorizontalSize >= 4)
        {
            DecorateArray(centerDecorators);
        }
    }

    protected void DisableAll()
    {
        DisableArray(upperDecorators);
        DisableArray(downDecorators);
        DisableArray(leftDecorators);
        DisableArray(rightDecorators);
        DisableArray(ulDecorators);
        DisableArray(urDecorators);
        DisableArray(dlDecorators);
        DisableArray(drDecorators);
        DisableArray(centerDecorators);
    }

    protected void DisableArray(GameObject[] array)
    {
        for (int i = 0; i < array.Length; i++){
            SafeSetActive(array[i], false);
        }
    }

    protected void DecorateArray(GameObject[] array)
    {
        // Random.Range with ints excludes the maximum, so the index runs from 0 to Length-1. The
        // array must not be empty, and a null pick leaves that group bare.
        int randomIndex = GetRandomIndex(array);
        SafeSetActive(array[randomIndex], true);
    }

    protected int GetRandomIndex(GameObject[] array)
    {
        return Random.Range(0, array.Length);
    }

    /// <summary>
    /// The reparent and sorting step runs whether enabling or disabling, so DisableAll also moves
    /// every decorator under the panel graphic. Each non-null object needs a MeshRenderer.
    /// </summary>
    protected void SafeSetActive(GameObject obj, bool active)
    {
        if (obj != null)
        {
            obj.SetActive(active);
            var renderer = obj.GetComponent<MeshRenderer>();

            renderer.sortingOrder = panel.cagePanelRenderer.graphicTransform.GetComponent<MeshRenderer>().sortingOrder + 1;

            obj.transform.SetParent(panel.cagePanelRenderer.graphicTransform.transform);
        }
    }

}
