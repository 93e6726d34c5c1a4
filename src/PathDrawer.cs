using System;
using System.Collections;
using System.Collections.Generic;
using Core.Json;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

/// <summary>
/// The level path of a map. Its GameObject is named after the chapter. CheckPaths places one button per
/// node of the chapter (from the map node settings), a heroic (gate) button where the chapter's level is
/// blocked, named by level number ("1", "2"…) under nodesRoot, so a button's grandparent names the
/// chapter; it then sets each button from the saved progress and draws the line between the unlocked
/// nodes. InitLineAnimation grows the line up to the last unlocked node and then raises OnUpdatingEnded.
/// </summary>
public class PathDrawer : MonoBehaviour
{
    #region Events
    public static event Action OnLevelButtonsReady;
    public static event Action OnUpdatingEnded;
    #endregion

    #region Settings
    [Header("Nodes")]
    public Transform nodesRoot;
    public LevelButton levelButtonPrefab;
    public HeroicLevelButton heroicButtonPrefab;

    /// <summary>
    /// One unit long along its local z; it is stretched from one node towards the next.
    /// </summary>
    [Header("Path line")]
    public GameObject lineSegmentPrefab;
    public float lineAnimationTime = 0.5f;

    /// <summary>
    /// Number shown on the first node minus one: the nodes of the chapters before this one.
    /// </summary>
    [HideInInspector]
    public int nodeNumberToStart;
    #endregion

    #region Vars
    private const string PROGRESSION_KEY = "coreMemories";
    private readonly List<AbstractLevelButton> nodes = new List<AbstractLevelButton>();
    private readonly List<Transform> segments = new List<Transform>();
    private int drawnSegments;
    private Coroutine lineAnimation;
    #endregion

    #region Public
    /// <summary>
    /// Places the nodes if there are none, then (updateLevels) sets every button from the saved progress,
    /// and draws the line, growing it when animateLine. Ends with OnLevelButtonsReady.
    /// </summary>
    public void CheckPaths(bool updateLevels, bool animateLine)
    {
        nodeNumberToStart = Singleton<DordaTo>.Instance.configuration.progression.GetNodeNumberToStart(name);

        if (nodes.Count == 0)
        {
            BuildNodes();
        }

        if (updateLevels)
        {
            UpdateLevels();
        }

        if (animateLine)
        {
            InitLineAnimation();
        }
        else
        {
            DrawLine(LastUnlockedIndex());
        }

        if (OnLevelButtonsReady != null)
        {
            OnLevelButtonsReady();
        }
    }

    /// <summary>
    /// The button of the level at index (level number - 1), or null outside the path.
    /// </summary>
    public AbstractLevelButton GetBaseFromLevelIndex(int index)
    {
        if (index < 0 || index >= nodes.Count)
        {
            return null;
        }
        return nodes[index];
    }

    /// <summary>
    /// The first heroic gate on the path that is not open yet, or null when all are open.
    /// </summary>
    public AbstractLevelButton GetCurrentHeroic()
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i] is HeroicLevelButton && !nodes[i].IsUnlocked)
            {
                return nodes[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Index of the last heroic gate before levelIndex, or -1 when there is none.
    /// </summary>
    public int GetPreviousHeroicIndex(int levelIndex)
    {
        for (int i = Mathf.Min(levelIndex, nodes.Count) - 1; i >= 0; i--)
        {
            if (nodes[i] is HeroicLevelButton)
            {
                return i;
            }
        }
        return -1;
    }

    public int GetNodesCount()
    {
        return nodes.Count;
    }

    /// <summary>
    /// Nodes that have a level: nodes past the chapter's levels (coming soon) do not count.
    /// </summary>
    public int GetLevelsCount()
    {
        return Mathf.Min(nodes.Count, LevelDataController.GetCoreLevelsCount(Singleton<DordaTo>.Instance.gameLevels, name));
    }

    /// <summary>
    /// Grows the line from where it is drawn to the last unlocked node, one segment after another, then
    /// raises OnUpdatingEnded (at once when there is nothing to grow).
    /// </summary>
    public void InitLineAnimation()
    {
        if (lineAnimation != null)
        {
            StopCoroutine(lineAnimation);
            lineAnimation = null;
        }

        int target = LastUnlockedIndex();
        if (target <= drawnSegments)
        {
            DrawLine(target);
            RaiseOnUpdatingEnded();
            return;
        }
        lineAnimation = StartCoroutine(AnimateLine(target));
    }

    /// <summary>
    /// Removes every node and the line; the next CheckPaths places them again.
    /// </summary>
    public void clearNodes()
    {
        if (lineAnimation != null)
        {
            StopCoroutine(lineAnimation);
            lineAnimation = null;
        }
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i] != null)
            {
                Destroy(nodes[i].gameObject);
            }
        }
        for (int i = 0; i < segments.Count; i++)
        {
            if (segments[i] != null)
            {
                Destroy(segments[i].gameObject);
            }
        }
        nodes.Clear();
        segments.Clear();
        drawnSegments = 0;
    }
    #endregion

    #region Nodes
    private void BuildNodes()
    {
        if (nodesRoot == null)
        {
            nodesRoot = new GameObject("Nodes").transform;
            nodesRoot.SetParent(transform, false);
        }

        List<MapNodePosition> positions = GetNodePositions();
        object gameLevels = Singleton<DordaTo>.Instance.gameLevels;
        int levelsCount = LevelDataController.GetCoreLevelsCount(gameLevels, name);

        for (int i = 0; i < positions.Count; i++)
        {
            Level level = i < levelsCount ? LevelDataController.GetMinimumInfoCoreMemory(gameLevels, name, i) : null;
            AbstractLevelButton prefab = (level != null && level.isBlocked) ? (AbstractLevelButton)heroicButtonPrefab : levelButtonPrefab;

            AbstractLevelButton button = Instantiate(prefab, nodesRoot);
            button.name = (i + 1).ToString();
            button.transform.localPosition = new Vector3(positions[i].xNodePos, positions[i].yNodePos, positions[i].zNodePos);
            button.InitComponent();
            nodes.Add(button);
        }
    }

    private List<MapNodePosition> GetNodePositions()
    {
        List<MapNodesSetting> settings = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.mapNodesSettings;
        for (int i = 0; i < settings.Count; i++)
        {
            if (settings[i].name == name)
            {
                return settings[i].nodesPosition;
            }
        }
        return new List<MapNodePosition>();
    }

    /// <summary>
    /// Levels up to the one after the farthest finished are reachable. Right after winning the farthest
    /// level the next one is left locked: the map's progression unlocks it with its animation. A heroic
    /// gate opens with a key of the chapter (the first gate with the first key, and so on); a reachable
    /// gate that is not open shows, locked.
    /// </summary>
    private void UpdateLevels()
    {
        int farthest = Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(name, PROGRESSION_KEY);
        int lastReachable = farthest + 1;
        if (BlackBoard.IsInstanceValid)
        {
            BlackBoard blackBoard = BlackBoard.Instance;
            if (blackBoard.cameFromGame && blackBoard.isWin && blackBoard.isFarthestLevel && blackBoard.chapterName == name)
            {
                lastReachable = farthest;
            }
        }

        int keys = Singleton<DordaTo>.Instance.itemController.GetKeys(name);
        int heroicCount = 0;

        for (int i = 0; i < nodes.Count; i++)
        {
            bool reachable = i <= lastReachable;
            bool unlocked = reachable;

            HeroicLevelButton heroic = nodes[i] as HeroicLevelButton;
            if (heroic != null)
            {
                bool opened = heroicCount < keys;
                heroicCount++;
                heroic.isOpened = reachable;
                unlocked = reachable && opened;
            }

            LevelButton levelButton = nodes[i] as LevelButton;
            if (levelButton != null)
            {
                levelButton.isFirst = i == 0;
            }

            nodes[i].IsUnlocked = unlocked;
            nodes[i].IsActive = reachable;
            if (unlocked)
            {
                nodes[i].CheckTiers();
            }
        }
    }

    private int LastUnlockedIndex()
    {
        int last = 0;
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].IsUnlocked)
            {
                last = i;
            }
        }
        return last;
    }
    #endregion

    #region Line
    /// <summary>
    /// Segment i joins node i to node i + 1; the line is drawn up to node target.
    /// </summary>
    private void DrawLine(int target)
    {
        for (int i = 0; i < nodes.Count - 1; i++)
        {
            SetSegment(i, i < target ? 1f : 0f);
        }
        drawnSegments = target;
    }

    private IEnumerator AnimateLine(int target)
    {
        for (int i = drawnSegments; i < target; i++)
        {
            float time = 0f;
            while (time < lineAnimationTime)
            {
                SetSegment(i, time / lineAnimationTime);
                yield return null;
                time += Time.deltaTime;
            }
            SetSegment(i, 1f);
            drawnSegments = i + 1;
        }

        lineAnimation = null;
        RaiseOnUpdatingEnded();
    }

    private void SetSegment(int index, float fill)
    {
        if (lineSegmentPrefab == null || index + 1 >= nodes.Count)
        {
            return;
        }

        while (segments.Count <= index)
        {
            GameObject segment = Instantiate(lineSegmentPrefab, transform);
            segment.name = "Segment " + (segments.Count + 1);
            segments.Add(segment.transform);
        }

        Transform line = segments[index];
        Vector3 from = nodes[index].transform.position;
        Vector3 to = nodes[index + 1].transform.position;
        line.position = from;
        if (to != from)
        {
            line.rotation = Quaternion.LookRotation(to - from);
        }
        Vector3 scale = line.localScale;
        line.localScale = new Vector3(scale.x, scale.y, Vector3.Distance(from, to) * Mathf.Clamp01(fill));
        line.gameObject.SetActive(fill > 0f);
    }

    private void RaiseOnUpdatingEnded()
    {
        if (OnUpdatingEnded != null)
        {
            OnUpdatingEnded();
        }
    }
    #endregion

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
