/*
 * Swings the camera to a target with an eased zoom, then restores its earlier rotation and field
 * of view. LookAt records both values, pauses the path-following behaviour and starts the tweens.
 * BackToPath starts in the same call, waits, tweens back, and resumes the path when the rotation
 * tween ends. With the defaults 1, 2, 1 the wait overlaps the zoom-in, so the camera holds on the
 * target for about one second and the path resumes after about three.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CameraLookAt : MonoBehaviour
{
    public Camera myCamera;
    public Transform lookAtTarget;

    protected bool overridingPath = false;
    protected Transform newTarget;
    protected Vector3 originalRotation;
    protected float originalFov;
    protected float newFov;

    public void LookAt(Transform _target, float _zoom, float _zoomInTime = 1, float _lookingTime = 2, float _zoomOutTime = 1)
    {
        originalRotation = myCamera.transform.localRotation.eulerAngles;
        originalFov = myCamera.fieldOfView;
        newTarget = _target;
        newFov = _zoom;

       FindObjectOfType<MovePathCameraBehaviour>().DisablePathBehaviour(this);

        DOTween.To(() => myCamera.fieldOfView, x => myCamera.fieldOfView = x, _zoom, _zoomInTime).SetEase(Ease.InOutCubic);

        myCamera.transform.DOLookAt(_target.position, _zoomInTime).OnComplete(() =>
        {
            overridingPath = true;
        }).
            SetEase(Ease.InOutCubic);

        StartCoroutine(BackToPath(_lookingTime, _zoomOutTime));
    }

    protected IEnumerator BackToPath(float _lookingTime, float _zoomOutTime)
    {
        yield return new WaitForSeconds(_lookingTime);

        // Snaps to face the target so the return tween starts from the looked-at rotation,
        // wherever the zoom-in tween left it.
        myCamera.transform.LookAt(newTarget.position);
        overridingPath = false;

        DOTween.To(() => myCamera.fieldOfView, x => myCamera.fieldOfView = x, originalFov, _zoomOutTime).SetEase(Ease.InOutCubic);

        myCamera.transform.DOLocalRotate(originalRotation, _zoomOutTime).OnComplete(() =>
        {
            FindObjectOfType<MovePathCameraBehaviour>().EnablePathBehaviour(this);
        }).SetEase(Ease.InOutCubic);
    }
}
