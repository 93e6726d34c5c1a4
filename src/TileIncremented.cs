/*
 * Applies a point multiplier to a tile and shows it as text such as x3: the tile's points become
 * its original points times the counter. InitComponent binds the tile, adds to the counter and
 * subscribes to turn events. Each move flags one reduction, which is applied when the board next
 * becomes stable, and the object is destroyed instead of going below 2. Destroying the owner tile
 * only hides the multiplier.
 */
using ElmeNex.Core.Utils;
using TMPro;
using UnityEngine;

public class TileIncremented : MonoBehaviour
{
    [SerializeField]
    protected int incrementedAmmount = 1;

    public int TileAmmountValue => incrementedAmmount;

    public TextMeshPro textMeshPro;

    public GameObject decreaseEffectPrefab;
    public Transform centerTransform;

    private int originalNumPoints;
    private AbstractTile ownerTile;

    private bool needsReduction;
    private SpriteRenderer tileRenderer;
    private SpriteRenderer circleRenderer;

    private void Awake()
    {
        // The serialized starting value is discarded, so the counter starts from 0 and the first
        // InitComponent sets it outright.
        incrementedAmmount = 0;
        needsReduction = false;

        circleRenderer = centerTransform.GetComponent<SpriteRenderer>();
    }

    private void OnDestroy()
    {
        Match3TurnDirector.OnAnyTileDestroyed -= Match3TurnDirector_OnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        Match3Logic.OnStableBoard -= HandleOnStableBoard;
    }

    /// <summary>
    /// Every frame the circle is kept 5 orders above the tile and the text 5 above the circle on
    /// the same sorting layer, following any change in the tile's order.
    /// </summary>
    private void LateUpdate()
    {
        if (tileRenderer != null && circleRenderer != null)
        {
            circleRenderer.sortingLayerName = tileRenderer.sortingLayerName;
            circleRenderer.sortingOrder = tileRenderer.sortingOrder + 5;
        }

        if (textMeshPro != null && circleRenderer != null)
        {
            textMeshPro.renderer.sortingLayerName = circleRenderer.sortingLayerName;
            textMeshPro.sortingOrder = circleRenderer.sortingOrder + 5;
        }
    }

    private void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        needsReduction = true;
    }

    private void HandleOnStableBoard()
    {
        if (ownerTile == null)
            return;

        if (needsReduction == false)
            return;

        // The flag is cleared first, so one move reduces the counter only once. For example, a
        // tile with 10 base points at x3 drops to x2 with 20 points; at x2 or lower the object is
        // destroyed instead. The effect and sound play in both cases.
        needsReduction = false;

        if (incrementedAmmount > 2)
        {
            incrementedAmmount--;
            ownerTile.numPoints = originalNumPoints * incrementedAmmount;
            UpdateText();
        }
        else
        {
            Destroy(gameObject);
        }

        SpawnDecrementEffect();

        AudioEventsBroadcaster.SendAudioEvent("JakkuBoard_GonkDroid_Count", MasterSoundManager.EventOption.PLAY);
    }

    public void InitComponent(int incrementAmmount, AbstractTile tile)
    {
        ownerTile = tile;

        // Without a tile renderer this returns before IncrementAmmount and before subscribing, so
        // the text is not set and moves never change the counter.
        if (ownerTile == null || ownerTile.tileGraphicController == null || ownerTile.tileGraphicController.GetRendererComponent() == null)
            return;

        tileRenderer = ownerTile.tileGraphicController.GetRendererComponent().spriteRenderer;

        originalNumPoints = ownerTile.numPoints;

        IncrementAmmount(incrementAmmount);

        Match3TurnDirector.OnAnyTileDestroyed += Match3TurnDirector_OnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove += HandleOnNewMove;
        Match3Logic.OnStableBoard += HandleOnStableBoard;
    }

    public void IncrementAmmount(int incrementAmmount)
    {
        if (ownerTile == null)
            return;

        incrementedAmmount += incrementAmmount;

        ownerTile.TileValue = incrementedAmmount;

        ownerTile.numPoints = originalNumPoints * incrementedAmmount;

        UpdateText();
    }

    private void UpdateText()
    {
        textMeshPro.text = "x" + incrementedAmmount;
    }

    private void SpawnDecrementEffect()
    {
        var obj = Instantiate(decreaseEffectPrefab);
        obj.transform.position = centerTransform.position;
        obj.transform.SetParent(transform);
        Destroy(obj, 5f);
    }

    private void Match3TurnDirector_OnAnyTileDestroyed(AbstractTile obj)
    {
        if (obj == ownerTile)
        {
            gameObject.SetActive(false);
        }
    }
}
