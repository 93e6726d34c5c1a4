/*
 * Pauses the path-following camera behaviour, shakes this object's position with a DOTween shake,
 * and resumes the path behaviour from the shake's completion callback.
 */
using DG.Tweening;
using UnityEngine;

public class CameraPathShake : MonoBehaviour
{
    private void Reset()
    {
    }

    void Awake()
    {

    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public void Shake(float shakeTime = 1, float shakeAmount = .7f, int vibrato = 10)
    {
        FindObjectOfType<MovePathCameraBehaviour>().DisablePathBehaviour(this);
        transform.DOShakePosition(shakeTime, shakeAmount, vibrato).OnComplete(() => BackToPath());
    }

    protected void BackToPath()
    {
        FindObjectOfType<MovePathCameraBehaviour>().EnablePathBehaviour(this);
    }
}
