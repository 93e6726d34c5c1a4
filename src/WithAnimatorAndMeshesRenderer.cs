/*
 * Tile renderer that reveals an animated model by activating root and enabling the animator. Init
 * binds every effects controller on the same object to the owner tile passed as the first
 * parameter. At Start the model appears at once, unless the renderer has an appear effect and the
 * board asks it to wait. In that case a coroutine waits for the board and then adds a random
 * delay.
 */
using UnityEngine;
using System.Collections;

public class WithAnimatorAndMeshesRenderer : TileSpriteRenderer 
{
    #region MEMBERS
    public Animator animator;
    public GameObject root;
    #endregion

	
    #region PUBLIC_METHODS
	override public void Init(params object[] initParameters)
	{
		ownerTile = initParameters[0] as AbstractTile;

		AbstractEffectsController[] aec = GetComponents<AbstractEffectsController>();
		foreach(AbstractEffectsController effectController in aec)
			if(effectController != null)
				effectController.InitComponent(ownerTile, false, Direction.Horizontal);
	}
    #endregion

    #region PROTECTED_METHODS
	/// <summary>
	/// These empty overrides replace the base Reset and Awake, so neither base body runs for this
	/// renderer.
	/// </summary>
	override protected void Reset() 
	{
	}

	override protected void Awake()
	{
	}

    override protected void Start()
    {
        if(hasAppearEffect)
        {
            if(!Match3Manager.Instance.ActiveBoard.boardRenderer.HasToWaitToDoAppearEffect)
            {
                ExecuteAppearEffect();
            }
            else
            {
                DelayedExecuteAppearEffect();
            }
        }
        else
        {
            ExecuteAppearEffect();
        }
    }

	override protected void ExecuteAppearEffect()
	{
		root.SetActive(true);
		animator.enabled = true;
	}
	#endregion 

	#region PRIVATE_METHODS
    override protected void DelayedExecuteAppearEffect()
    {
        StartCoroutine(WaitToExecuteAppearEffect());
	}

    public IEnumerator WaitToExecuteAppearEffect()
    {
        //Esperamos a que la fase de caida de tiles termine
        while(Match3Manager.Instance.ActiveBoard.boardRenderer.HasToWaitToDoAppearEffect)
        {
            yield return null;
        }
        
        //Retraso RANDOM de aparición del tile
        yield return new WaitForSeconds(Random.Range(0f, Match3Manager.Instance.ActiveBoard.boardRenderer.maxTimeDelayedForTilesToAppear));
        
        // Runs only after the board wait has ended and the random delay, up to
        // maxTimeDelayedForTilesToAppear seconds, has passed.
        ExecuteAppearEffect();
    }
	#endregion 
}
