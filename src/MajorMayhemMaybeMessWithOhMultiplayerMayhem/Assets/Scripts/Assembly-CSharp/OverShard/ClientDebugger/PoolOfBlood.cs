/*
 * Gives the renderer its own copy of the material, then eases the texture's vertical scale from 0
 * toward 1 with SmoothDamp over roughly bloobScrollTime seconds.
 */
using UnityEngine;

public class PoolOfBlood : MonoBehaviour
{
	private void Awake()
	{
		this.material = new Material(this.Renderer.sharedMaterial);
		this.Renderer.material = this.material;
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
		this.v = Mathf.SmoothDamp(this.v, 1f, ref this.velocity, this.bloobScrollTime);
		this.material.SetTextureScale("_MainTex", new Vector3(1f, this.v));
	}

	public float bloobScrollTime = 1f;

	public Renderer Renderer;

	private float v;

	private float velocity;

	private Material material;
}
