/*
 * At Start, replaces the first material slot of this object's renderer with one picked at random
 * from the list.
 */
using UnityEngine;

public class RandomMaterialChooser : MonoBehaviour
{
    public Material [] materials;
    protected Renderer myRenderer;

    public void Start()
    {
        myRenderer = GetComponent<Renderer>();
        if (materials != null && materials.Length > 0 && myRenderer != null)
        {
            // The integer Random.Range excludes its max; for example, 3 materials give index 0, 1
            // or 2.
            int randomIndex = Random.Range(0, materials.Length);
            Material [] arrayMaterial = myRenderer.materials;
            arrayMaterial[0] = materials[randomIndex];
            // The array read from materials must be assigned back for the change to apply.
            myRenderer.materials = arrayMaterial;
        }
    }
}
