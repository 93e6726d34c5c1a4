/*
 * Base for helpers: Awake caches the sibling BaseBehaviour so subclasses can use it.
 */
using UnityEngine;

public abstract class AbstractBaseBehaviourHelper : MonoBehaviour 
{
	protected BaseBehaviour baseBehaviour;

	protected virtual void Awake()
	{
		baseBehaviour = GetComponent<BaseBehaviour>();
	}
}
