/*
 * Eases an Animator's speed toward speedCurve sampled at diff / maxDeltaSensibility times
 * maxAnimatorSpeed; with lerpPower 5 and a 0.02 s frame, each call closes a tenth of the gap.
 */
using UnityEngine;

namespace ObnoNex.Maps
{
    public class ProjectorBeamController : MonoBehaviour {

	    public Animator myAnimator;

	    public AnimationCurve speedCurve;
	    public float maxDeltaSensibility;
	    public float maxAnimatorSpeed;
	    public float lerpPower;
	
	    void Reset()
        {
		    myAnimator = GetComponent<Animator>();
	    }
	
	    public void UpdateSpeed(float diff)
        {
		    myAnimator.speed = Mathf.Lerp(myAnimator.speed, speedCurve.Evaluate(diff/maxDeltaSensibility)*maxAnimatorSpeed, lerpPower*Time.deltaTime);
	    }
    }
}
