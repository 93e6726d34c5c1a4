using ObnoNex.Utils;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Blends between a list of textures on a shader, cycling through them automatically or on the B
/// key.
/// </summary>
public class BackgroundBlending : MonoBehaviour
{
	[Header("Material config")]
	public Renderer backgroundRenderer;               //Renderer to be animated

	public float speed;											// Speed of UV repeat

    [Header("State Behaviour")]
    public int currentStateIndex;
    public List<BlendingTextureState> states;	      //set of textures to animate

	public string blendFactor = "_flBlendFactor";     // Blend factor var name in the shader
	public string mainTexture = "_MainTex";           // Texture 1 var name in the shader 
	public string secondTexture = "_SecondTex";       // Texture 2 var name in the shader

	public bool autoBlend = true;					  //  Do it just as soon as possible.
	public float timeBetweenBlends = 2f;              // Time between auto blends

    /// <summary>
    /// Blend runs from -1 (fully the main texture side) to 0 (fully the second); starting at -1
    /// makes the first blend go toward the second texture.
    /// </summary>
    protected float currentBlend = -1;                //Current blending percentage between states
    protected bool blendToSecond = true;              // choose index. True if to 
    protected bool blending = false;
	
	protected Material myMaterial;

    void Reset()
    {
        backgroundRenderer = GetComponent<Renderer>();
    }

	protected void Start ()
	{
        InitMaterial(); 
		StartCoroutine(AutoBlend());     
	}

	protected void OnDestroy()
	{
		StopAllCoroutines();
	}

	protected IEnumerator AutoBlend()
	{
		// Waits one frame so Start finishes before the loop begins.
		yield return null;

		while (autoBlend)
		{
			// No new state is chosen while a blend is still running, so textures are not swapped
			// mid-blend.
			if (blending)
			{
				yield return null;
			}
			else
			{
				yield return new WaitForSeconds(timeBetweenBlends);

				ChangeToNextState();

			}
		}
	}

    protected void InitMaterial ()
	{
        myMaterial = backgroundRenderer.material;

        myMaterial.SetFloat(blendFactor, currentBlend);

#pragma warning disable UNT0008
        // Both slots get the first texture so the starting image is the same at any blend value.
        myMaterial.SetTexture(mainTexture, states[0].texture);
		myMaterial.SetTexture(secondTexture, states[0].texture);
#pragma warning restore UNT0008
        
        SetState(0);
    }

    protected void SetState (int index)
    {
        currentStateIndex = index;

        Texture2D texture = states[currentStateIndex].texture;

        // A value strictly between -1 and 0 means a blend is still under way.
        if (currentBlend > -1 && currentBlend < 0)
        {
            Debug.LogError("You should not change State until fully blended to prevent graphic glitches");
        }

        // The new texture goes into whichever slot is currently hidden: at -1 the second slot,
        // near 0 the main slot; the blend then heads toward it.
        if (currentBlend <= -0.5f)
        {
            myMaterial.SetTexture(secondTexture, texture);
            blendToSecond = true;
		}
		else
        {
            myMaterial.SetTexture(mainTexture, texture);
            blendToSecond = false;
		}

		blending = true;
		// NOTE: The behaviour of each state iteration is at the moment out of the control of this script.
		Debug.Log("Start blending to " + states[currentStateIndex].name);
	}


    protected void ChangeToNextState()
    {
        int nextIndex = 0;

        // Wraps to index 0 after the last state, e.g. with 3 states: 0, 1, 2, 0.
        if (currentStateIndex < states.Count - 1)
        {
            nextIndex = currentStateIndex + 1;
        } 

        SetState(nextIndex);
    }

	protected void Update ()
	{
		if (Input.GetKeyDown(KeyCode.B))
		{
			ChangeToNextState();
		}

		if (blending)
		{
			if (!blendToSecond)
			{
				// Clamping to -1..0 keeps the end test exact, so the blend always stops.
				currentBlend = Mathf.Clamp(currentBlend - speed * Time.deltaTime, -1, 0);

				if (currentBlend <= -1)
				{
					blending = false;
				}
			}
			else if (blendToSecond)
            {
                currentBlend = Mathf.Clamp(currentBlend + speed * Time.deltaTime, -1, 0);

				if (currentBlend >= 0)
				{
					blending = false;
				}
			}

			myMaterial.SetFloat(blendFactor, currentBlend);
		}
	}


    [System.Serializable]
    public class BlendingTextureState
    {
        public string name;
        public Texture2D texture;
    }
}
