/*
 * Every frame, sets _MainColor on each material of myRenderer to white with alpha materialAlpha.
 */
using UnityEngine;

public class TileRendererDianogaController : MonoBehaviour
{
    public Renderer myRenderer;
    public float materialAlpha;

	private void Update()
    {
        for (int i = 0; i < myRenderer.materials.Length; i++)
		{
			myRenderer.materials[i].SetColor("_MainColor", new Color(1, 1, 1, materialAlpha));
        }
    }
}
