/*
 * Blends an object between a hologram look and a solid look by the map camera's distance to it,
 * writing shader floats on three renderers each frame once Materialize has set start. When
 * hasInterferences is set, a coroutine loop waits a random 2 to 10 seconds, then briefly spikes
 * the hologram's _Amplitude and drops it back, repeating while the component lives.
 */
using System.Collections;
using UnityEngine;

public class HoloMaterializationEffect : MonoBehaviour {

    public Camera mapCamera;
    public GameObject materializedItem;
    public GameObject holoItem;
    public GameObject holoOuterItem;
    public float threshold;
    public bool hasInterferences;

    private Renderer rendMaterializedItem;
    private Renderer rendHoloItem;
    private Renderer rendHoloOuterItem;

    private bool start;
    private bool finalized;
    private float timePassed;

    private float interferenceTime;

    void Awake()
    {
        // Update uses all three cached renderers, so all three objects need to be assigned before
        // start becomes true.
        if (materializedItem != null)
        {
            rendMaterializedItem = materializedItem.GetComponent<Renderer>();
        }
        if (holoItem != null)
        {
            rendHoloItem = holoItem.GetComponent<Renderer>();
        }
        if (holoOuterItem != null)
        {
            rendHoloOuterItem = holoOuterItem.GetComponent<Renderer>();
        }
    }
   
    void OnDestroy()
    {
        StopAllCoroutines();
    }

    void Start()
    {
        Materialize();

        if (hasInterferences)
        {
            StartCoroutine(WaitUntilNextInterference());
        }
    }

    void Update()
    {
        if (start && !finalized)
        {
            // Example with threshold 5: distance 5.3 gives 0.3 here and 0.7 after the inversion,
            // so alpha 0.7, cutoff 0.77 and multiplier 0.126; at distance 6 or more the value is 0
            // (pure hologram), at 5 or less it is 1 (fully solid).
            timePassed = Mathf.Clamp((CheckDistance() - threshold), 0.0f, 1.0f);
            timePassed = 1.0f - timePassed;

            rendMaterializedItem.material.SetFloat("_Alpha", Mathf.Lerp(0.0f, 1.0f, timePassed));
            rendHoloItem.material.SetFloat("_Cutoff", Mathf.Lerp(0.0f, 1.1f, timePassed));
            rendHoloOuterItem.material.SetFloat("_MMultiplier", Mathf.Lerp(0.42f, 0f, timePassed));

            if (timePassed != 0)
            {
                rendHoloItem.material.SetFloat("_Amplitude", 0.0f);
            }
            else
            {
                rendHoloItem.material.SetFloat("_Amplitude", 0.004f);
            }
        }
    }

    public void Materialize()
    {
        start = true;
        timePassed = 0.0f;
    }

    public float CheckDistance()
    {
        return Vector3.Distance(mapCamera.transform.position, materializedItem.transform.position);
    }

    public bool ThresholdReached()
    {
        return threshold <= CheckDistance();
    }

    IEnumerator WaitUntilNextInterference()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(2.0f, 10.0f));
            yield return StartCoroutine(Interference());
        }
    }

    IEnumerator Interference()
    {
        while (true)
        {
            // At 15 per second the spike lasts about a fifteenth of a second, e.g. four frames of
            // 0.25 each at 60 fps.
            interferenceTime += Time.deltaTime * 15.0f;
            rendHoloItem.material.SetFloat("_Amplitude", Mathf.Lerp(0.004f, 0.1f, interferenceTime));

            if (interferenceTime >= 1.0f)
            {
                interferenceTime = 0.0f;
                rendHoloItem.material.SetFloat("_Amplitude", 0.004f);
                yield break;
            }

            yield return null;
        }
    }
}
