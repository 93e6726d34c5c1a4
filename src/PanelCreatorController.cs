/*
 * Builds stacked cage panels from inspector configurations, offsets each one in depth by its layer
 * and shows UI counters from the top layer down. InitComponent subscribes to game start and panel
 * death, sorts the configurations by ascending layer and instantiates one panel for each under the
 * active board. When the game starts on board 0, every panel on the highest layer shows its
 * counter; when a panel dies, live panels on its layer or the one below show theirs if their
 * counter is not yet initialized.
 */
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using UnityEngine;

public class PanelCreatorController : AbstractBoardController
{
    public GameObject cagePanelPrefab;
    public List<CagePanelConfiguration> cagePanels;
    List<CagePanel> cagePanelInstances;

    public override void InitComponent()
    {
        // The initial counters wait for the start event rather than showing during InitComponent.
        Match3Logic.OnStartGame += HandleOnShowBoard;
        CagePanel.OnDie += HandleOnDie;

        OrderListByLayer();
        CreateCagePanelsFromData();
    }

    void OnDestroy()
    {
        CagePanel.OnDie -= HandleOnDie;
        Match3Logic.OnStartGame -= HandleOnShowBoard;
    }

    void HandleOnDie(CagePanel _cagePanel)
    {
        ShowUiOfUpperPanels(_cagePanel);
    }

    void HandleOnShowBoard(int board)
    {
        // Only the start of board 0 shows the initial counters.
        if (board == 0)
            ShowUiOfUpperPanels();
    }

    void ShowUiOfUpperPanels(CagePanel _cagePanel = null)
    {
        if (_cagePanel != null)
        {
            if (this.cagePanelInstances != null)
            {
                foreach (CagePanel cagePanel in this.cagePanelInstances)
                {
                    if (cagePanel == null)
                        continue;

                    if (cagePanel.Layer == _cagePanel.Layer - 1 || cagePanel.Layer == _cagePanel.Layer)
                    {
                        if (!cagePanel.IsDead)
                        {
                            // Skips panels whose counter already exists and is initialized, so a
                            // later death does not show it again.
                            if (cagePanel.Counter == null || !cagePanel.Counter.IsInit)
                                cagePanel.ShowUICounter();
                        }
                    }
                }
            }
        }
        else
        {
            // Every panel tied at the highest layer shows its counter, not only the first one.
            int highestLayer = int.MinValue;
            foreach (CagePanel cagePanel in this.cagePanelInstances)
            {
                if (cagePanel == null)
                    continue;

                if (cagePanel.Layer > highestLayer)
                {
                    highestLayer = cagePanel.Layer;
                }
            }

            foreach (CagePanel cagePanel in this.cagePanelInstances)
            {
                if (cagePanel.Layer == highestLayer)
                {
                    cagePanel.ShowUICounter();
                }
            }
        }
    }

    void CreateCagePanelsFromData()
    {
        this.cagePanelInstances = new List<CagePanel>();

        foreach (CagePanelConfiguration cagePanel in this.cagePanels)
        {
            this.CreateCagePanel(cagePanel);
        }
    }

    void CreateCagePanel(CagePanelConfiguration cagePanel)
    {
        GameObject cPanel = Instantiate(this.cagePanelPrefab);
        cPanel.transform.SetParent(Singleton<Match3Manager>.Instance.ActiveBoard.transform);

        cPanel.GetComponent<CagePanel>().InitComponent(cagePanel);
        Vector3 aux = cPanel.transform.position;
        // Applied after InitComponent has placed the panel: each layer shifts it 0.1 toward
        // negative z, so layer 3 ends 0.3 lower.
        aux.z -= 0.1f * cagePanel.layer;
        cPanel.transform.position = aux;

        this.cagePanelInstances.Add(cPanel.GetComponent<CagePanel>());
    }

    void OrderListByLayer()
    {
        List<CagePanelConfiguration> orderedCagePanelList = new List<CagePanelConfiguration>();

        foreach (CagePanelConfiguration cagePanel in this.cagePanels)
        {
            if (orderedCagePanelList.Count == 0)
            {
                orderedCagePanelList.Add(cagePanel);
                continue;
            }

            // Insertion sort ascending by layer, with ties placed before existing entries, so
            // instances are created lowest layer first.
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
public class CagePanelConfiguration
{
	public int originRow = 0;
	public int originColumn = 0;
    [Space(5)]
    public int horizontalSize;
    public int verticalSize;
    [Space(5)]
    public int lives;
    public int layer = 0;
    [Space(5)]
    public int variant = 0;
    public bool isMagnetPriority = false;
}
