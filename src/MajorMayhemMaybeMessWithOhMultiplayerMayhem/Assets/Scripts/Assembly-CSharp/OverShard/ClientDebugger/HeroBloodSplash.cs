/*
 * Scrolls the vertical texture offset of the renderer's shared material from 0 up to 1 at
 * bloobScrollTime units per second, then holds it at 1.
 */
using UnityEngine;

public class HeroBloodSplash : MonoBehaviour
{
	private void Awake()
	{
		// Because this is the shared material, every renderer that uses it scrolls too.
		this.material = this.Renderer.sharedMaterial;
	}

	private void Start()
	{
		this.v = 0f;
	}

	private void Update()
	{
		if (this.material == null)
		{
			return;
		}
		this.v = Mathf.MoveTowards(this.v, 1f, this.bloobScrollTime * Time.deltaTime);
		this.material.SetTextureOffset("_MainTex", new Vector3(0f, this.v));
	}

	public float bloobScrollTime = 1f;

	public Renderer Renderer;

	private float v;

	private Material material;
}
