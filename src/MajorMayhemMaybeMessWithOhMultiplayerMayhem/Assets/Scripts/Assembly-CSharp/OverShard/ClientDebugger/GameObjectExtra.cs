/*
 * Counts nested hide requests so several callers can disable a game object's layer or deactivate
 * it and each undo only its own request. Each pending request pushes a counter one further below
 * zero, and a Layer set meanwhile is stored and applied once re-enabled.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class GameObjectExtra : MonoBehaviour
{
	public int Layer
	{
		get
		{
			return this.layer;
		}
		set
		{
			this.layer = value;
			if (this.disabledLayerCounter >= 0)
			{
				base.gameObject.layer = this.layer;
			}
		}
	}

	public void SetDisabled(bool disabled, bool recursively = false)
	{
		// Records the prior state so the real layer is saved only on the first disable and
		// restored only when the last is undone.
		bool flag = this.disabledLayerCounter < 0;
		if (disabled)
		{
			this.disabledLayerCounter--;
		}
		else
		{
			this.disabledLayerCounter++;
		}
		if (this.disabledLayerCounter > 0)
		{
			Debug.LogError("disabledLayerCounter > 0");
		}
		if (this.disabledLayerCounter < 0)
		{
			if (!flag)
			{
				this.layer = base.gameObject.layer;
			}
			base.gameObject.layer = LayerManager.disabledLayer;
			if (recursively)
			{
				base.gameObject.SetLayerRecursively(LayerManager.disabledLayer);
			}
		}
		else if (flag)
		{
			base.gameObject.layer = this.layer;
			if (recursively)
			{
				base.gameObject.SetLayerRecursively(this.layer);
			}
		}
	}

	public void SetActive(bool active)
	{
		if (active)
		{
			this.activeCounter++;
		}
		else
		{
			this.activeCounter--;
		}
		if (this.activeCounter > 0)
		{
			Debug.LogError("activeCounter > 0");
		}
		// Two false calls then one true leave -1, so the object stays inactive.
		base.gameObject.SetActive(this.activeCounter >= 0);
	}

	private int disabledLayerCounter;

	private int layer;

	private int activeCounter;
}
