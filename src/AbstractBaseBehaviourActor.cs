using UnityEngine;
using Core.Json.Levels.CharactersSerializer;
using System;

// Es necesario que herede de MonoBehaviour, ya que a nivel programático va a ser puro y exclusivo Behaviour del Character,
// pero se necesitan varios a nivel de estructura de datos del script para los distintos pasos de una sola accion.
// Cada uno es un paso del logikChain.
[RequireComponent(typeof(BaseBehaviour))]
public class AbstractBaseBehaviourActor : MonoBehaviour
{
    public bool waitForStableBoardToStart;
    [HideInInspector]
    public bool isDoingAction;

    [HideInInspector]
    public BaseBehaviour baseBehaviour;

    public static event System.Action<AbstractBaseBehaviourActor, AbstractBoardPiece> OnThrowFakeTile;
    public static event System.Action<AbstractBaseBehaviourActor, Transform> OnThrowGraphic;

    protected virtual void Awake()
    {
        baseBehaviour = GetComponent<BaseBehaviour>();
    }

    public virtual void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber)
    {
    }

    /// <summary>
    /// Overrides must call the base so the chain sees the actor as busy.
    /// </summary>
    public virtual void DoAction()
    {
        isDoingAction = true;
    }

    public virtual void FinishAction()
    {
        isDoingAction = false;
    }

    #region Events
    protected void RaiseThrowFakeTile(AbstractBoardPiece targetPiece)
    {
        if (OnThrowFakeTile != null)
        {
            OnThrowFakeTile(this, targetPiece);
        }
    }

    protected void RaiseThrowGraphic(Transform targetTransform)
    {
        if (OnThrowGraphic != null)
        {
            OnThrowGraphic(this, targetTransform);
        }
    }
    #endregion
}
