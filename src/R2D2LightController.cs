using UnityEngine;

/// <summary>
/// Cycles one material's color along a gradient every frame, looping gradientTime from 0 back to 0.
/// </summary>
public class R2D2LightController : MonoBehaviour
{
    public Color lightColor;
    public Renderer r2Renderer;
    public Gradient colorGradient;
    public float gradientTime;

    public int materialIndex = 1;
    public float gradientChangeSpeed = 1f;

    void Start()
    {
        lightColor = r2Renderer.materials[materialIndex].color;
    }

	// Update is called once per frame
	void Update () 
    {
        // With gradientChangeSpeed 1 a cycle takes about one second. On reaching 1 the time resets
        // to 0 and any overshoot is dropped.
        gradientTime += Time.deltaTime * gradientChangeSpeed;
        if (gradientTime >= 1f)
        {
            gradientTime = 0f;
        }

        lightColor = colorGradient.Evaluate(gradientTime);

        if (r2Renderer != null)
        {
            r2Renderer.materials[materialIndex].color = lightColor;
        }
	}

    /// <summary>
    /// A color set here lasts only until the next Update replaces it with the gradient value.
    /// </summary>
    public void SetColor(Color color)
    {
        lightColor = color;

        if (r2Renderer != null)
        {
            r2Renderer.materials[materialIndex].color = lightColor;
        }
    }
}
