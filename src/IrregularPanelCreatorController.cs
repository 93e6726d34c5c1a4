/*
 * Builds stacked irregular cage panels from inspector configurations and shows their UI counters
 * layer by layer. InitComponent subscribes to panel destruction, sorts the configurations by
 * ascending layer, instantiates one panel per configuration under the active board, then shows the
 * counter of one highest-layer panel. When a panel is destroyed, every remaining panel on its
 * layer or on the layer just below shows its counter. IrregularCagePanelConfiguration and
 * BoardZone hold the serialized data each panel is built from.
 */
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using UnityEngine;

public class IrregularPanelCreatorController : AbstractBoardController
{
    public GameObject cagePanelPrefab;
    public List<IrregularCagePanelConfiguration> cagePanels;
    List<IrregularCagePanel> cagePanelInstances;

    public override void InitComponent()
    {
        IrregularCagePanel.OnIrregularCagePanelDestroyed += HandleOnIrregularCagePanelDestroyed;

        // Sorting first makes cagePanelInstances follow ascending layer order; ShowUiOfUpperPanels
        // must come last because it reads the filled instance list.
        OrderListByLayer();
        CreateCagePanelsFromData();
        ShowUiOfUpperPanels();
    }

    void OnDestroy()
    {
        IrregularCagePanel.OnIrregularCagePanelDestroyed -= HandleOnIrregularCagePanelDestroyed;
    }

    void HandleOnIrregularCagePanelDestroyed(IrregularCagePanel _cagePanel)
    {
        ShowUiOfUpperPanels(_cagePanel);
    }

    void ShowUiOfUpperPanels(IrregularCagePanel _cagePanel = null)
    {
        if (_cagePanel != null)
        {
            if (this.cagePanelInstances != null)
            {
                foreach (IrregularCagePanel cagePanel in this.cagePanelInstances)
                {
                    if (cagePanel == null)
                        continue;

                    // A destroyed panel on layer 3 makes panels on layers 3 and 2 show their
                    // counters.
                    if (cagePanel.Layer == _cagePanel.Layer - 1 || cagePanel.Layer == _cagePanel.Layer)
                    {
                        cagePanel.ShowUICounter();
                    }
                }
            }
        }
        else
        {
            // Uses strict greater-than, so among panels sharing the top layer only the first in
            // the list shows its counter.
            int highestLayer = int.MinValue;
            IrregularCagePanel highestLayerCagePaenl = null;
            foreach (IrregularCagePanel cagePanel in this.cagePanelInstances)
            {
                if (cagePanel == null)
                    continue;

                if (cagePanel.Layer > highestLayer)
                {
                    highestLayerCagePaenl = cagePanel;
                    highestLayer = cagePanel.Layer;
                }
            }

            if (highestLayerCagePaenl != null)
            {
                highestLayerCagePaenl.ShowUICounter();
            }
        }
    }

    void CreateCagePanelsFromData()
    {
        this.cagePanelInstances = new List<IrregularCagePanel>();

        foreach (IrregularCagePanelConfiguration cagePanel in this.cagePanels)
        {
            this.CreateCagePanel(cagePanel);
        }
    }

    void CreateCagePanel(IrregularCagePanelConfiguration cagePanel)
    {
        GameObject cPanel = Instantiate(this.cagePanelPrefab);
        // Parented to the active board before it is initialized with its configuration.
        cPanel.transform.SetParent(Singleton<Match3Manager>.Instance.ActiveBoard.transform);

        cPanel.GetComponent<IrregularCagePanel>().InitComponent(cagePanel);

        this.cagePanelInstances.Add(cPanel.GetComponent<IrregularCagePanel>());
    }

    void OrderListByLayer()
    {
        List<IrregularCagePanelConfiguration> orderedCagePanelList = new List<IrregularCagePanelConfiguration>();

        foreach (IrregularCagePanelConfiguration cagePanel in this.cagePanels)
        {
            if (orderedCagePanelList.Count == 0)
            {
                orderedCagePanelList.Add(cagePanel);
                continue;
            }

            // Insertion sort ascending by layer, with ties placed before existing entries: layers
            // 2, 0, 1 become 0, 1, 2.
            for (int i = 0; i < orderedCagePanelList.Count; ++i)
            {
                if (cagePanel.layer <= orderedCagePanelList[i].layer)
                {
                    orderedCagePanelList.Insert(i, cagePanel);
                    break;
                }
                else if (i == orderedCagePanelList.Count - 1)
                {
                    orderedCagePanelList.Add(cagePanel);
                    break;
                }
            }
        }

        this.cagePanels = orderedCagePanelList;
    }
}


[System.Serializable]
public class IrregularCagePanelConfiguration
{
    public List<BoardZone> zones = null;

    [HideInInspector] public List<AbstractBoardPiece> pieces = null;
    [HideInInspector] public int minRow = 0;
    [HideInInspector] public int maxRow = 0;
    [HideInInspector] public int minCol = 0;
    [HideInInspector] public int maxCol = 0;
    [Space(5)]
    public int lives;
    public int layer = 0;
    public Vector3 uiCounterPositionOffset;
    public bool useZones = true;
}

[System.Serializable]
public class BoardZone
{
    public int rangeOriginRow;
    public int rangeOriginCol;

    [Space(3)]
    public int rangeEndRow;
    public int rangeEndCol;

    public BoardZone()
    {
        this.rangeOriginRow = -1;
        this.rangeOriginCol = -1;
        this.rangeEndRow = 0;
        this.rangeEndCol = 0;
    }

    public BoardZone(int _row, int _col, int _rangeRow, int _rangeCol)
    {
        this.rangeOriginRow = _row;
        this.rangeOriginCol = _col;
        this.rangeEndRow = _rangeRow;
        this.rangeEndCol = _rangeCol;
    }
}
