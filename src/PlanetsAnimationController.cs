/*
 * Fires an Animator trigger whose name is the given planet string.
 */
using UnityEngine;

public class PlanetsAnimationController : MonoBehaviour
{

    public Animator myAnimator;

    void Start()
    {

    }

    public void Animate(string planet)
    {
        myAnimator.SetTrigger(planet);
    }
}
