/*
 * Slides movingObject along the normalized direction at speed units per second and, when
 * limitedDistance is set, snaps it back to originPos each time the counted distance reaches
 * maxDistance, repeating the motion.
 */
using UnityEngine;


public class BackgroundObjectsMover : MonoBehaviour 
{
    public Transform movingObject;
    public Transform originPos;

    public Vector3 direction;
    public float maxDistance;
    public float currentDistance;
    public float speed;

    public bool limitedDistance = true;

    void Start ()
    {
		
	}
	
    void Update ()
    {
        // The limit is checked before moving, so the object can pass maxDistance by one frame's
        // step before it returns.
        if (limitedDistance && currentDistance >= maxDistance)
        {
            currentDistance = 0f;
            SetToOrigin();
        }

        currentDistance += speed * Time.deltaTime;
        movingObject.Translate(direction.normalized * speed * Time.deltaTime);
    }

    private void SetToOrigin()
    {
        movingObject.position = originPos.position;
    }
}
