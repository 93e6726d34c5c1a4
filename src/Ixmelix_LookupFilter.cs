using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Ixmelix/Full Filter")]

public class Ixmelix_LookupFilter : MonoBehaviour {
	
	public Shader shader;
	
	/// To visualize the effect on an image:
	/// - Open Assets/Scripts/Photoshop/identity-lut64.png in your favorite image editing software (along with any image you want to apply the effect to).
	/// - Apply any effect you want.
	/// - Copy and paste the effected copy of the Identity-lut64 as a new layer (above your target image).
	/// - The image strip should closely match your targe image.
	/// Try the same procedure on the sepia-lut64 and you'll understand what I mean.
	/// Now just set the lookupTexture to your modified copy of the identity-lut64 (make sure to turn off mip maps etc).
	/// Enter Play mode, and...Instant pro look.

	public Texture lookupTexture; 
	public Color fogColor;
	public Texture MascaraFiltro;
	public Texture FogTexture;
	public Texture SunTexture;
	
	[Range(0, 2)]
	public float amount = 1f;
	[Range(0,2.5f)] 
	public float Bloom_intensity=0.42f;
	[Range(0,1.5f)] 
	public float Bloom_threshold=0.09f;

	[Range(0,5)] 
	public float DepthFog=1;	
	protected Material _material;
	
	/// <summary>
	/// Built lazily from shader on first use; HideAndDontSave keeps it out of the scene and
	/// unsaved, so OnDisable destroys it by hand.
	/// </summary>
	protected Material material {
		get { if(_material ==null){
				  _material= new Material(shader);
				  _material.hideFlags= HideFlags.HideAndDontSave;
			}return _material; }
	}
   public static bool IsLinear() {
       return QualitySettings.activeColorSpace == ColorSpace.Linear;
   }

	
	protected virtual void Start() {	
		// Turns the component off when image effects or the shader are unsupported, so
		// OnRenderImage is not called.
		if(!SystemInfo.supportsImageEffects) {
			enabled= false;	
			return;
		}

		if(!shader || !shader.isSupported) {
			enabled= false;
			return;		
		}		
	}
	
	protected virtual void OnDisable() {
		if(_material)
			DestroyImmediate(_material);
	}
	
	
	protected virtual void OnRenderImage(RenderTexture source, RenderTexture destination) 
	{
	
		// Without a lookup texture the frame is copied through unchanged.
		if (lookupTexture == null) { 
			Graphics.Blit (source, destination);
			return;
		}
		
	
		material.SetTexture ("_LookupTex", lookupTexture);
		material.SetFloat ("_Amount", amount);
		material.SetTexture("_SunTex", SunTexture);
		material.SetTexture("_MaskFog", MascaraFiltro);
		material.SetTexture("_FogTexture", FogTexture);
		material.SetFloat("_DepthFogMultiplier", DepthFog);
		material.SetColor("_fogColor", fogColor);

		// _Parameter.x becomes 0.95 * 0.5 = 0.475; z and w carry bloom threshold and intensity.
		float time =0.5f;
		material.SetVector("_Parameter", new Vector4(0.95f *time, 0, Bloom_threshold, Bloom_intensity));
			

	
		Graphics.Blit (source, destination, material,0);
	}
}
