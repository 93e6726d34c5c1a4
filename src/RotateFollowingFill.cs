/*
 * Each frame sets the z rotation to -360 × fillAmount and keeps x and y; a fill of 0.25 gives -90
 * degrees.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotateFollowingFill : MonoBehaviour {

    public Image fillImage;
    private Vector3 newRotation;

    void Update ()
    {
        newRotation = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, -360 * fillImage.fillAmount);
        transform.rotation = Quaternion.Euler(newRotation);
    }
}
