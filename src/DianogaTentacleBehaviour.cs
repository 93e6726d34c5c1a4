/*
 * Plays a tentacle that grabs one board tile and sinks it. CatchTile moves the tentacle onto the
 * tile and copies the tile's sprite into a child fake tile. It then triggers the Catch animation,
 * stops tiles falling into that board piece and destroys the real tile. StartSinking lets Update
 * fade both the copy and the tentacle over alphaFallOffTime seconds, after which StopSinking
 * raises OnTentacleEnded, destroys the tentacle and lets tiles fall again. CatchTile must run
 * first, because it sets the copy, the board piece and the owner that the other methods use.
 */
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Utils;
using System;
using UnityEngine;

public class DianogaTentacleBehaviour : MonoBehaviour
{
    public Animator myAnimator;
    public SpriteRenderer myRenderer;

    /// <summary>
    /// Both curves are sampled at time divided by alphaFallOffTime, so the part of each curve that
    /// matters runs from 0 to 1.
    /// </summary>
    public AnimationCurve tentacleAlphaFallOff;
    public AnimationCurve tileAlphaFallOff;
    public AudioClip tentacleSound;

    protected AbstractTile tileToCatch;
    protected Match3BoardPiece currentBoardPiece;
    protected AbstractBaseBehaviour myDianoga;

    protected bool isSinking;

    protected DianogaGraphicFakeTile fakeTile;
    protected SpriteRenderer copy;
    protected float time;
    public float alphaFallOffTime = 1f;

    /// <summary>
    /// Static, so every subscriber hears about every tentacle; it receives the owning behaviour and
    /// the tentacle that finished.
    /// </summary>
    public static Action<AbstractBaseBehaviour, DianogaTentacleBehaviour> OnTentacleEnded;

    private void Reset()
    {
        myAnimator = GetComponent<Animator>();
        myRenderer = GetComponent<SpriteRenderer>();
    }

    public void CatchTile(AbstractBaseBehaviour _myDianoga, AbstractTile _tileToCatch)
    {
        myDianoga = _myDianoga;
        tileToCatch = _tileToCatch;
        transform.position = _tileToCatch.transform.position;
        transform.localScale = _tileToCatch.transform.localScale;

        SpriteRenderer render = _tileToCatch.GetComponentInChildren<SpriteRenderer>();

        // EMERGENCY CODE
        if (render == null)
        {
            // Falls back to searching inactive children when the active-only lookup finds no
            // sprite.
            render = RenneZoUtils.Instance.GetComponentInChildrenInactive<SpriteRenderer>(_tileToCatch.transform);
        }
        if (render == null)
        {
            Debug.LogError("NO SPRITE FOUND FOR " + _tileToCatch.name + ". Probably the sprite GameObject is disabled or is not there.");
        }
        
        fakeTile = PrepareCopy(render);
        fakeTile.transform.parent = transform;
        fakeTile.gameObject.layer = gameObject.layer;

        myAnimator.SetTrigger("Catch");

        isSinking = false;
        currentBoardPiece = _tileToCatch.BoardPiece as Match3BoardPiece;
        // Keeps tiles from falling into the emptied cell while the tentacle holds it; StopSinking
        // sets this back.
        currentBoardPiece.AllowTileFalling = false;

        _tileToCatch.DestroyGameObject();
    }

    public void StartSinking()
    {
        isSinking = true;
    }

    public void StopSinking()
    {
        isSinking = false;

        fakeTile.SetAsEndedScale();

        if (OnTentacleEnded != null)
        {
            OnTentacleEnded(myDianoga, this);
        }

        Destroy(gameObject);

        // Unity's Destroy takes effect at the end of the frame, so this line still runs after it.
        currentBoardPiece.AllowTileFalling = true;
    }

    private void Update()
    {
        if (isSinking == true)
        {
            time += Time.deltaTime;
            // Example: with alphaFallOffTime 1 and 0.25 s elapsed, both curves are read at 0.25;
            // once time reaches 1, StopSinking ends the fade.
            copy.color = new Color(copy.color.r, copy.color.g, copy.color.b, tileAlphaFallOff.Evaluate(time/alphaFallOffTime));
            myRenderer.color = new Color(myRenderer.color.r, myRenderer.color.g, myRenderer.color.b, tentacleAlphaFallOff.Evaluate(time / alphaFallOffTime));
            if (time >= alphaFallOffTime)
            {
                StopSinking();
            }
        }
    }

    DianogaGraphicFakeTile PrepareCopy(SpriteRenderer _sprite)
	{
        // Keeps the copy's SpriteRenderer in copy so Update can fade it, and returns the
        // DianogaGraphicFakeTile added to the same object.
        copy = SpriteUtils.Instance.CopyTile(_sprite, _sprite.transform) as SpriteRenderer;
		return copy.gameObject.AddComponent<DianogaGraphicFakeTile>();
    }
}
