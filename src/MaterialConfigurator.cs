/*
 * Sets float shader properties on the materials of every renderer under this object, choosing
 * entries by context string. Start can apply one context automatically.
 */
using UnityEngine;

public class MaterialConfigurator : MonoBehaviour
{
    [System.Serializable]
    public struct MaterialProperty
    {
        public string context;
        public string property;
        public float value;
    }

    public MaterialProperty[] materialProperties;
    public bool autoConfigure;
    public string autoConfigureContext;

    private void Start()
    {
        if (autoConfigure)
            Configure(autoConfigureContext);
    }

    /// <summary>
    /// Applies each entry whose context equals the given one, in array order, so a later entry for
    /// the same property wins.
    /// </summary>
    public void Configure(string _context)
    {
        foreach (MaterialProperty p in materialProperties)
        {
            if (p.context == _context)
                ConfigMaterial(p);
        }
    }

    protected void ConfigMaterial(MaterialProperty p)
    {
        // Renderers are fetched again for each entry. Inactive children are skipped, since
        // includeInactive is not passed.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        foreach (Renderer r in renderers)
        {
            foreach (Material m in r.materials)
            {
                m.SetFloat(p.property, p.value);
            }
        }
    }
}
