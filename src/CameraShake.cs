/*
 * Jitters a transform around its local rest position while the shake counter is positive, and
 * counts the counter down by decreaseFactor per second. The position is restored when the counter
 * reaches zero or the component is disabled.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public Transform camTransform;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;
    public float shake;
    Vector3 originalPos;



    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    void OnEnable()
    {
        // The rest position is captured on each enable, so the shake centres on where the
        // transform sat at that moment.
        originalPos = camTransform.localPosition;
    }

    void OnDisable()
    {
        camTransform.localPosition = originalPos;
    }

    void Update()
    {
        if (shake > 0)
        {
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
            // Example: shake = 1 with decreaseFactor = 1 lasts about one second, and
            // decreaseFactor = 2 halves that.
            shake -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            shake = 0.0f;
            camTransform.localPosition = originalPos;
        }
    }
}
