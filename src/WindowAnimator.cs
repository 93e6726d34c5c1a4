using System.Collections;
using DebugTools;
using UnityEngine;

/// <summary>
/// Handles the animation of a window.
/// This class is placed on the same gameobject as the mecanim Animator component, and is
/// mostly an abstraction layer to the Animator.
/// This class calls Animator.Play(), and it uses Update(0) to resample the state of the
/// animation.
/// It uses Animator.StopPlayback() to stop the playback mode.
/// It also disables the Animator component once the animation has completed.
/// </summary>
public class WindowAnimator : MonoBehaviour {

    public delegate void AnimationDelegate(GUIAnimation animation);

    [SerializeField]
    private GUIAnimation guiAnimation;
    
    [SerializeField]
    private Animator animator;

    public event AnimationDelegate OnAnimationEnd;

    private void Awake() {
        animator = GetComponent<Animator>();
        if (animator == null) {
            Debugger.LogError("There are no animator attached to this window.");
        }
    }

    /// <summary>
    /// Play the specified animation
    /// </summary>
    /// <param name="currentAnimation">The animation that is currently playing.</param>
    /// <param name="animationToPlay">The animation to play.</param>
    public void Play(GUIAnimationContext currentAnimation, GUIAnimation animationToPlay) {
        this.guiAnimation = animationToPlay;
        // A negative delay is clamped to zero, so it plays at once instead of starting the wait
        // coroutine.
        animationToPlay.delay = Mathf.Clamp(animationToPlay.delay, 0, float.PositiveInfinity);
        if (animationToPlay.delay != 0) {
            StartCoroutine(WaitDelay(currentAnimation, animationToPlay));
        }
        else {
            PlayAnimation(currentAnimation, animationToPlay);
        }
    }

    public IEnumerator WaitDelay(GUIAnimationContext currentAnimation,
                                 GUIAnimation animationToPlay) {
        // The target state is entered and frozen at speed 0 so the window shows its first frame
        // while the delay runs.
        animator.Play(animationToPlay.GetGUIAnimationName());
        animator.speed = 0;
        Debugger.LogVerbose("Waiting delay started animation: " +
            animationToPlay.animationContext);
        yield return new WaitForSeconds(animationToPlay.delay);
        Debugger.LogVerbose("Waiting delay ended animation: " +
            animationToPlay.animationContext);
        // Speed must be restored before playing, or the animation would stay frozen after the
        // delay.
        animator.speed = 1;
        animator.StopPlayback();
        PlayAnimation(currentAnimation, animationToPlay);
    }

    /// <summary>
    /// Helper method to play the animation.
    /// </summary>
    /// <param name="currentAnimation">The animation that is currently playing.
    /// </param>
    /// <param name="animationToPlay">The animation to play.</param>
    private void PlayAnimation(GUIAnimationContext currentAnimation,
                               GUIAnimation animationToPlay) {
        if (animator != null) {
            animator.enabled = true;
            if (currentAnimation == GUIAnimationContext.Loop) {
                // Leaving a loop cross-fades over 5% of the new animation's duration; a 2 second
                // animation blends for 0.1 seconds.
                animator.CrossFade(animationToPlay.GetGUIAnimationName(), animationToPlay.duration * 0.05f);
            }
            else {
                animator.Play(animationToPlay.GetGUIAnimationName());
            }
        }
        else {
            Debugger.LogDebug("There is no animator to play the animation: " +
                animationToPlay.animationContext);
        }
    }

    public void TweenEnded() {
        // A non-negative duration reports the end when the tween ends; a negative duration reports
        // it as soon as the tween starts.
        if (guiAnimation.duration >= 0 && OnAnimationEnd != null) {
            SampleAnimationEnd(guiAnimation);
            StartCoroutine(LogicDelay());
        }
    }

    public void TweenStarted() {
        if (guiAnimation.duration < 0 && OnAnimationEnd != null) {
            SampleAnimationEnd(guiAnimation);
            StartCoroutine(LogicDelay());
        }
    }

    /// <summary>
    /// The Animator is disabled first so it stops overriding the sampled last frame, and listeners
    /// are called only after the frame ends.
    /// </summary>
    public IEnumerator LogicDelay() {
        this.animator.enabled = false;
        yield return new WaitForEndOfFrame();
        OnAnimationEnd(this.guiAnimation);
    }

    /// <summary>
    /// Called when the animation has been done, we "resample" the animation at its last frame,
    /// and we then stop the playback.
    /// </summary>
    /// <param name="animation">Playing animation</param>
    private void SampleAnimationEnd(GUIAnimation animation) {
        // Normalized time 1.0 on layer 0 jumps to the final frame, and Update(0) applies that pose
        // without advancing time.
        animator.Play(animation.GetGUIAnimationName(), 0, 1.0f);
        animator.Update(0f);
        animator.StopPlayback();
}

}
