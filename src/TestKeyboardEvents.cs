/*
 * Pairs a key, A by default, with an inspector-set UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class KeyEvent
{
	public KeyCode key = KeyCode.A;
	public UnityEvent launchEvent;
}

public class TestKeyboardEvents : MonoBehaviour 
{

}
