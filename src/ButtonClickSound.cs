/*
 * Plays a named audio event each time the referenced Button is clicked, and can lock the button
 * after its first click; the listener is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour
{
    public Button button;
	public bool markAsNotInteractableAfterFirstClick;
	public string soundEvent = "UI_Button_click";

	/// <summary>
	/// Reset runs in the editor when the component is added and fills in the Button on the same
	/// object.
	/// </summary>
	void Reset()
	{
		button = GetComponent<Button>();
	}

    void Start()
    {
        if(button != null)
        {
            button.onClick.AddListener(playClickSound);
        }
    }
    public void playClickSound()
    {
		AudioEventsBroadcaster.SendAudioEvent(soundEvent, MasterSoundManager.EventOption.PLAY);
		if (markAsNotInteractableAfterFirstClick) {
			button.interactable = false;
		}
	}
	
    void OnDestroy()
    {
        if(button)
            button.onClick.RemoveListener(playClickSound);
    }
}
