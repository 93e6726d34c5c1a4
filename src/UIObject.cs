/*
 * Base for UI widgets, with optional following of a world object and timed fades. Subclasses call
 * Awake and Init through base and extend FadeIn and FadeOut. Update keeps the widget over a world
 * transform that another camera sees.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

public class UIObject : MonoBehaviour
{

	[Header("UIObject")]
	public Transform transformToFollow;
	
	protected RectTransform rectTransform;
	public RectTransform RectTransform
	{
		get
		{
			return rectTransform;
		}
	}

	private Camera originCamera;
	
	private Transform _trasform;
	
	public float fadeTime = 0.5f;

	public virtual void Awake()
	{
        rectTransform = GetComponent<RectTransform>();
        _trasform = GetComponent<Transform>();
    }

	public virtual void Init()
	{}
	
	public virtual void FadeIn()
	{
		SetVisible(true);
	}

	public virtual void FadeOut()
	{
		// Visibility turns off only after fadeTime, so subclass tweens can finish first; the null
		// check covers the object being destroyed in the meantime.
		RenneZoUtils.Instance.DoAfterSeconds(fadeTime, () =>
		{
			if (this != null)
			{
				SetVisible(false);
			}
		});
	}
	public void SetVisible(bool visible)
	{

	}

	public virtual void Update()
	{
		FollowTransform();
	}

	public void SetTransformToFollow(Transform trans)
	{
		transformToFollow = trans;
		// The source camera is chosen by the followed object's layer; without it, FollowTransform
		// does nothing.
		originCamera = RenneZoUtils.Instance.GetCameraLayer(transformToFollow.gameObject.layer);
		FollowTransform();
	}

	public void FollowTransform()
	{
		if (transformToFollow != null && originCamera != null )
		{
			// Converts world to screen through the source camera, then screen to world through the
			// UI camera; the next line then sets z to 0.
			_trasform.position = SWGame.Instance.UI.uiCamera.ScreenToWorldPoint(originCamera.WorldToScreenPoint(transformToFollow.position));
            _trasform.position = new Vector3(_trasform.position.x, _trasform.position.y, 0);
		}
	}

}
