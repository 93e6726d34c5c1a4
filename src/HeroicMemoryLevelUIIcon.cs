/*
 * Switches a level icon between its lock object and its unlock object, so that only one of the two
 * is active.
 */
using UnityEngine;

public class HeroicMemoryLevelUIIcon : MonoBehaviour {

    public GameObject lockIcon;
    public GameObject unlockIcon;

    public void Lock()
    {
        this.lockIcon.SetActive(true);
        this.unlockIcon.SetActive(false);
    }
    public void Unlock()
    {
        this.lockIcon.SetActive(false);
        this.unlockIcon.SetActive(true);
    }
}
