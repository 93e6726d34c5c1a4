/*
 * Renders a list of cameras into one shared RenderTexture and shows it through this object's
 * Renderer or RawImage material. Init builds the texture and scales the quad to the screen aspect.
 * It then turns the cameras and the quad on at the end of the frame. Screen-size events from
 * OrientationListener rebuild the texture and the quad. Each rebuild records every camera's
 * enabled flag and target just before redirecting it, and ResetCameras restores them from that
 * record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class RenderTextureBuilder : MonoBehaviour
{
	protected RenderTexture texture;

	public RenderTextureFormat renderTextureFormat;
    public Transform quad;
    public Renderer quadRenderer;
    public List<Camera> sourceCameras;

	public string MainTexProperty = "_MainTex";
	
	protected RenderTexture[] originalTarget;
	protected bool[] originalEnabled;

    public bool isUi;
    public bool fixedAspectRatio;

    [Tooltip("If aspect ratio is fixed, specify resolution here")] 
    public Vector2 fixedResolution;

    public int superSampling = 1;

	public RenderTexture renderTexture{
		get{return texture;}
	}

    public Renderer QuadRenderer
    {
	    get
	    {
		    if (quadRenderer==null)
		    {
			    quadRenderer = GetComponent<Renderer>();
		    }
		    return quadRenderer;
	    }
    }

    void Reset()
    {
        quad = transform;
    }

	protected virtual void Awake()
	{
	    Init();
	}

    public virtual void Init()
    {
	    // Init sets superSampling back to 1, overriding the inspector value, so the texture
	    // matches the screen's pixel size.
	    superSampling = 1;
        // The quad stays hidden until EnableCameras turns it on at the end of the frame, together
        // with the cameras.
        if (QuadRenderer!=null) QuadRenderer.enabled = false;
        RemakeTexture();
        ResizeQuad();
        StartCoroutine(EnableCameras());
    }

    protected IEnumerator EnableCameras()
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < sourceCameras.Count; i++)
        {
            sourceCameras[i].enabled = true;
        }
        if (QuadRenderer != null) QuadRenderer.enabled = true;
    }

    void Start()
    {
        // The event is static, so OnDestroy removes this handler; otherwise the event would keep
        // calling a destroyed object.
        OrientationListener.OnOrientationChanged += HandleOnOrientationChanged;
    }

    protected void HandleOnOrientationChanged(ScreenOrientation newOrientation)
    {
        RemakeTexture();
        ResizeQuad();
    }

    protected virtual void OnDestroy()
    {
        OrientationListener.OnOrientationChanged -= HandleOnOrientationChanged;
        for (int i = 0; i < sourceCameras.Count; i++)
        {
            if (sourceCameras[i] != null)
            {
                sourceCameras[i].enabled = false;
                sourceCameras[i].targetTexture = null;
            }
        }
    }

    protected void ResizeQuad()
    {
        if (!fixedAspectRatio)
        {
            // Keeps the y scale and sets x to y times the screen aspect, e.g. y 2 at 1920x1080
            // gives x of about 3.56.
            quad.localScale = new Vector3(quad.localScale.y * ((float)Screen.width/(float)Screen.height), quad.localScale.y,
                quad.localScale.z);
        }
    }

    protected void RemakeTexture()
    {
        if (texture != null)
        {
            texture.Release();
            Destroy(texture);
        }
        if (!fixedAspectRatio)
        {
            // Size is screen pixels times superSampling, e.g. 1920x1080 at 2 gives 3840x2160, with
            // a 24-bit depth buffer.
            texture = new RenderTexture(Screen.width * superSampling, Screen.height * superSampling, 24, renderTextureFormat);
        }
        else
        {
            texture = new RenderTexture(Mathf.RoundToInt(fixedResolution.x), Mathf.RoundToInt(fixedResolution.y), 24, renderTextureFormat);
        }
        texture.useMipMap = false;
        texture.filterMode = FilterMode.Point;
        texture.anisoLevel = 0;

        if (isUi)
        {
            GetComponent<RawImage>().material.SetTexture(MainTexProperty, texture);
        }
        else
        {
            // Renderer.material makes a per-object copy, so the shared material is not changed.
            GetComponent<Renderer>().material.SetTexture(MainTexProperty, texture);
        }

        // The arrays are rebuilt on every remake, so after AddCamera they keep the same length as
        // sourceCameras, which ResetCameras indexes in step.
        originalTarget = new RenderTexture[sourceCameras.Count];
        originalEnabled = new bool[sourceCameras.Count];

        for (int i = 0; i < sourceCameras.Count; i++)
        {
            originalEnabled[i] = sourceCameras[i].enabled;
            originalTarget[i] = sourceCameras[i].targetTexture;
			sourceCameras[i].targetTexture = texture;
        }
    }
    
    public void AddCamera(Camera cam)
    {
        sourceCameras.Add(cam);
        RemakeTexture();
        ResizeQuad();
    }

    public void ResetCameras()
    {
        for (int i = 0; i < sourceCameras.Count; i++)
        {
            if (sourceCameras[i] != null)
            {
                sourceCameras[i].enabled = originalEnabled[i];
                sourceCameras[i].targetTexture = originalTarget[i];
            }
        }
    }
}
