/*
 * Shows or hides a main Renderer and extra renderers through one counter, and everything is
 * visible while the counter is zero or above. Renderers switch only when the main one's enabled
 * state disagrees with that rule. Each switch drops destroyed extras and raises
 * onVisibilityChanged, which lets a follower set up through CopyVisibilityFrom copy the counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class RendererExtra : MonoBehaviour
{
	public void ControlVisibility(GameObject controlled)
	{
		Debug.LogWarning(base.gameObject.name + " GetComponentsInChildren Renderer", base.gameObject);
		Renderer[] componentsInChildren = controlled.GetComponentsInChildren<Renderer>();
		this.ControlVisibility(componentsInChildren);
	}

	public void ControlVisibility(Renderer[] newRenderers)
	{
		// Null entries are skipped, each kept renderer takes the current visibility at once, and a
		// renderer added twice is stored twice.
		for (int i = 0; i < newRenderers.Length; i++)
		{
			if (newRenderers[i] != null)
			{
				this.extraRenderers.Add(newRenderers[i]);
				newRenderers[i].enabled = this.IsVisible;
			}
		}
	}

	public void ControlVisibility(Renderer newRenderer)
	{
		// Unlike the array overload, this one needs newRenderer to be non-null.
		this.extraRenderers.Add(newRenderer);
		newRenderer.enabled = this.IsVisible;
	}

	public void StopControllingVisibility(GameObject controlled)
	{
		Debug.LogWarning(base.gameObject.name + " GetComponentsInChildren Renderer", base.gameObject);
		Renderer[] componentsInChildren = controlled.GetComponentsInChildren<Renderer>();
		this.StopControllingVisibility(componentsInChildren);
	}

	public void StopControllingVisibility(Renderer[] remove)
	{
		for (int i = 0; i < remove.Length; i++)
		{
			// List.Remove drops only the first copy, so a renderer that was added twice stays
			// controlled after one removal.
			if (this.extraRenderers.Contains(remove[i]))
			{
				this.extraRenderers.Remove(remove[i]);
			}
		}
	}

	public void StopControllingVisibility(Renderer remove)
	{
		if (this.extraRenderers.Contains(remove))
		{
			this.extraRenderers.Remove(remove);
		}
	}

	public void CopyVisibilityFrom(RendererExtra newController)
	{
		// Unsubscribing first stops the old controller from also driving this one.
		if (this.controller != null)
		{
			this.controller.onVisibilityChanged -= this.OnControllerVisibilityChanged;
		}
		this.controller = newController;
		if (this.controller != null)
		{
			this.controller.onVisibilityChanged += this.OnControllerVisibilityChanged;
			this.OnControllerVisibilityChanged();
		}
		else
		{
			// With no controller, the counter resets to zero, which means visible.
			this.VisibilityCounter = 0;
		}
	}

	private void OnControllerVisibilityChanged()
	{
		// This runs only when the controller's visibility switches, so counter steps that cause no
		// switch are not copied.
		this.VisibilityCounter = this.controller.VisibilityCounter;
	}

	private int VisibilityCounter
	{
		get
		{
			return this.visibilityCounter;
		}
		set
		{
			this.visibilityCounter = value;
			if (this.Renderer.enabled != this.IsVisible)
			{
				this.SetVisibility(this.IsVisible);
			}
		}
	}

	public bool IsVisible
	{
		get
		{
			return this.visibilityCounter >= 0;
		}
	}

	private void Awake()
	{
		if (this.Renderer == null)
		{
			if (Application.isPlaying)
			{
				Debug.LogWarning("GetComponent Renderer RendererExtra", base.gameObject);
			}
			this.Renderer = base.GetComponent<Renderer>();
		}
		// PreCacheRenderers fills this list in the editor, so at runtime the extras are known
		// without searching the hierarchy.
		if (this.preCachedRenderers.Count > 0)
		{
			this.extraRenderers.AddRange(this.preCachedRenderers);
		}
	}

	public void PreCacheRenderers(Renderer[] cache)
	{
		if (!Application.isPlaying)
		{
			this.preCachedRenderers.Clear();
			this.preCachedRenderers.AddRange(cache);
		}
		else
		{
			Debug.LogWarning("PreCacheRenderers() This is an editor only function");
		}
	}

	private void OnDrawGizmos()
	{
		if (!Application.isPlaying)
		{
			this.Awake();
		}
	}

	public void SetVisible(bool visible)
	{
		if (visible)
		{
			this.visibilityCounter++;
		}
		else
		{
			this.visibilityCounter--;
		}
		// Example: two false calls give -2. The first true call then gives -1, still hidden, and
		// the second gives 0, visible.
		if (this.visibilityCounter > 0)
		{
			Debug.LogError("visibilityCounter > 0");
		}
		if (this.Renderer == null && this.extraRenderers.Count > 0 && this.Renderer == null)
		{
			this.Renderer = this.extraRenderers[0];
		}
		if (this.Renderer.enabled != this.IsVisible)
		{
			this.SetVisibility(this.IsVisible);
		}
	}

	private void SetVisibility(bool visibility)
	{
		this.Renderer.enabled = visibility;
		if (this.extraRenderers != null)
		{
			// Walking backwards lets RemoveAt drop destroyed renderers without skipping the entry
			// that follows.
			for (int i = this.extraRenderers.Count - 1; i >= 0; i--)
			{
				if (this.extraRenderers[i] == null)
				{
					this.extraRenderers.RemoveAt(i);
				}
				else
				{
					this.extraRenderers[i].enabled = visibility;
				}
			}
		}
		if (this.onVisibilityChanged != null)
		{
			this.onVisibilityChanged();
		}
	}

	public List<Renderer> preCachedRenderers = new List<Renderer>();

	private List<Renderer> extraRenderers = new List<Renderer>();

	private RendererExtra controller;

	private Action onVisibilityChanged;

	public Renderer Renderer;

	private int visibilityCounter;
}
