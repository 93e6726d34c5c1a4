using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

// Component from unity's EventSystem that implements special tap/click/touch detection
public class TapReceiver : MonoBehaviour,
IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public bool useMaxDownTime = false;
    
    // Used to track state of the tap
    public enum TapState { IDLE, POTENTIAL_TAP, TAP }

    public enum TypeOfBehavoir {NONE, TIME, PIXELS, MIX}
    public enum Direction  {HORIZONTAL, VERTICAL}

    // how much time after pressing down will the user be able to complete a tap
    [Range(0.0f, 5.0f)]
    public float maxDownTime = 1;

    [Range(0.0f,1.0f)]
    public float maxPercentagePixelsMove = 1;

    public TapState state = TapState.IDLE;

    public TypeOfBehavoir typeOfValidation = TypeOfBehavoir.NONE;
    
    public Direction scrollDirection = Direction.HORIZONTAL;

    // Events invoked at different stages of a tap
    // Can be set from the UI
    public UnityEvent OnDown;
    public UnityEvent OnTap;
    public UnityEvent OnUp;

    // Time when the user pressed down
    Vector3 initTouchPosition;
    float _time;
    
    public Camera appliedCamera;
    
    public bool propagate = false;
    
    
    private float _ratioPercentageScreen;

    public void Start()
    {
        if (appliedCamera == null)
        {
            appliedCamera = Camera.main;
        }
    }
      
    // When the user clicks down
    // Inherited from IPointerDownHandler
    public virtual void OnPointerDown(PointerEventData eventData)
    {
		OnPointerDownHandler(eventData);
		if(propagate){
    	    PropagateEvent(TypeOfEventHandler.POINTER_DOWN, eventData);
        }
    }
      
    // When the user releases their mouse click
    // Inherited from IPointerUpHandler
    public virtual void OnPointerUp(PointerEventData eventData)
    {
		OnPointerUpHandler(eventData);
		if(propagate){
	        PropagateEvent(TypeOfEventHandler.POINTER_UP, eventData);
    	}
    }
    
    // When the user releases their mouse button on the same object where they initially pressed. The tap itself comes from OnPointerUp, which ran just before
    // Inherited from IPointerClickHandler
    public virtual void OnPointerClick(PointerEventData eventData)
    {
		if(propagate){
        	PropagateEvent(TypeOfEventHandler.POINTER_CLICK, eventData);
		}
    }

    protected virtual void OnPointerDownHandler(PointerEventData eventData){
	    // Record the time when the user first pressed down
        _time = Time.realtimeSinceStartup;

        // transition the state of the tap to POTENTIAL_TAP
        state = TapState.POTENTIAL_TAP;
        initTouchPosition = appliedCamera.WorldToViewportPoint(transform.position);

        OnDown.Invoke();
    }

    protected virtual void OnPointerUpHandler(PointerEventData eventData){
	    
        // transition to the IDLE state
        state = TapState.IDLE;

        OnUp.Invoke();
        switch (typeOfValidation)
        {
            case TypeOfBehavoir.NONE:
                DoTap();
                break;
            case TypeOfBehavoir.TIME:
                DoTapWithTime();
                break;
            case TypeOfBehavoir.PIXELS:
                DoTapWithPixels(eventData);
                break;
            case TypeOfBehavoir.MIX:
                DoTapMix(eventData);
                break;
            
        }
    }

    public float GetPositionDiference()
    {
        Vector3 currentPosition = appliedCamera.WorldToViewportPoint(transform.position);
        float positionDifference;
        if (scrollDirection == Direction.HORIZONTAL)
        {
            positionDifference = initTouchPosition.x - currentPosition.x;
            _ratioPercentageScreen = maxPercentagePixelsMove;
        }
        else
        {
            positionDifference = initTouchPosition.y - currentPosition.y;
            _ratioPercentageScreen = maxPercentagePixelsMove * appliedCamera.aspect;
        }
        

        return Mathf.Abs(positionDifference);
    }

    private void DoTapWithTime()
    {
        if (Time.realtimeSinceStartup - _time < maxDownTime)
        {
            DoTap();
        }

    }

    void DoTapWithPixels(PointerEventData eventData)
    {
        if (GetPositionDiference() < _ratioPercentageScreen)
        {
            DoTap();
        }
        

    }
    
    void DoTapMix(PointerEventData eventData)
    {
        if (GetPositionDiference() < _ratioPercentageScreen && Time.realtimeSinceStartup - _time < maxDownTime)
        {
            DoTap();
        }
        
    }

    protected virtual void DoTap()
    {
        // invoke the OnTap event
        OnTap.Invoke();
    }
    
    public enum TypeOfEventHandler{POINTER_DOWN, POINTER_UP, POINTER_CLICK}

	private void PropagateEvent(TypeOfEventHandler eventType, PointerEventData eventData){
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, results);
		int thisIndex = -1;
		for(int i = 0; i < results.Count; i++){
			if(results[i].gameObject == this.gameObject){
				thisIndex = i;
				break;
			}
		}
		if(thisIndex >= 0 && thisIndex + 1 < results.Count){
			PropagateEventToGameObject(eventType, results[thisIndex + 1].gameObject, eventData);
		}
	}

	private void PropagateEventToGameObject(TypeOfEventHandler eventType, GameObject gameObject, PointerEventData eventData){
		switch(eventType){
			case TypeOfEventHandler.POINTER_DOWN:
				ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.pointerDownHandler);
				break;
			case TypeOfEventHandler.POINTER_UP:
				ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.pointerUpHandler);
				break;
			case TypeOfEventHandler.POINTER_CLICK:
				ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.pointerClickHandler);
				break;
		}

	}
}
