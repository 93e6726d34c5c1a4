using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake reads the ScrollRect component and its content, so a missing ScrollRect would break this
/// script.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectPositionFitter : MonoBehaviour 
{
	public bool disableScrollIfContentNotFullfill;

	ScrollRect scrollRect;
	RectTransform contentRectTransform;

	float lastContentHeight=0;

	#region UNITY CALLS

	void Awake () 
	{
		scrollRect = GetComponent<ScrollRect>();
		contentRectTransform = scrollRect.content;
	}
	
	void Update () 
	{
		// Work runs only when the content height changes, not every frame. The first frame always
		// runs because the stored height starts at zero.
		if(lastContentHeight != contentRectTransform.rect.height)
		{
			ManageScrollActivation();
			MoveScrollToInitItem();

			lastContentHeight = contentRectTransform.rect.height;
		}
	}

	#endregion

	#region MANAGE SCROLL

	void MoveScrollToInitItem()
	{
		if(scrollRect == null)
		{ return ; }

		RectTransform scrollRectTransform = scrollRect.transform as RectTransform;

		if(contentRectTransform == null || scrollRectTransform == null)
		{ return ; }

		float contentHeight = contentRectTransform.rect.height;
		float scrollHeight = scrollRectTransform.rect.height;

		// This centres the content in the viewport. For example, a 400 viewport with 1000 of
		// content gives an offset of -300.
		float scrollOffset = (scrollHeight / 2) - (contentHeight / 2);

		// The offset is set as the position, so each height change centres the content again
		// rather than shifting it from where it was.
		contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.localPosition.x, scrollOffset);
	}

	//disable mouse action if not necessary (if all items are visible, no need of scroll)
	void ManageScrollActivation()
	{
		if(disableScrollIfContentNotFullfill == false)
		{ return ; }

		if(scrollRect == null)
		{ return ; }
		
		RectTransform scrollRectTransform = scrollRect.transform as RectTransform;
		
		if(contentRectTransform == null || scrollRectTransform == null)
		{ return ; }
		
		float contentHeight = contentRectTransform.rect.height;
		float scrollHeight = scrollRectTransform.rect.height;

		// This disables scrolling while the content fits, and turns it back on if the content later
		// grows past the viewport.
		if(scrollHeight >= contentHeight)
		{
			scrollRect.enabled = false;
		}
		else
		{
			scrollRect.enabled = true;
		}
	}

	#endregion
}
