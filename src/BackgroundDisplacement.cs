/*
 * Scrolls a material's texture offset every frame by speed times frame time, applying the same
 * offset to a second texture property when hasSecondChannel is set, so both layers move in step.
 * Start takes the renderer's material instance and zeroes the offset before Update first runs.
 */
using UnityEngine;

public class BackgroundDisplacement : MonoBehaviour 
{
    public Renderer backgroundRenderer;
    public string firstTextureChannel = "_MainTex";
    public bool hasSecondChannel;
    public string secondTextureChannel = "_SecondTex";

    public Vector2 speed;
    
    protected Material myMaterial;
    protected Vector2 currentOffset;

    void Reset()
    {
        backgroundRenderer = GetComponent<Renderer>();
    }

    void Start()
    {
        myMaterial = backgroundRenderer.material;

        currentOffset = Vector2.zero;
    }
    
    void Update ()
    {       
        currentOffset += speed * Time.deltaTime;

		// Each axis is shifted back by one whole unit once it passes ±1, keeping the offset close
		// to [-1, 1]; e.g. x = 1.02 becomes 0.02 and x = -1.05 becomes -0.05.
		if (currentOffset.x < -1)
		{
			currentOffset += Vector2.right;
		}
		else if (currentOffset.x > 1)
		{
			currentOffset += Vector2.left;
		}

		if (currentOffset.y < -1)
		{
			currentOffset += Vector2.up;
		}
		else if (currentOffset.y > 1)
		{
			currentOffset += Vector2.down;
		}

		myMaterial.SetTextureOffset(firstTextureChannel, currentOffset);
        if (hasSecondChannel)
        {
            myMaterial.SetTextureOffset(secondTextureChannel, currentOffset);
        }
    }
}
