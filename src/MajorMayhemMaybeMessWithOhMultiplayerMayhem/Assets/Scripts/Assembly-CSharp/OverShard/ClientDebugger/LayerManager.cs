/*
 * Resolves named layers and inspector-set layer masks into static fields that other code reads.
 * Awake copies each instance mask into its static twin and looks up layer indices by name, so the
 * statics keep their defaults until a LayerManager has woken. The getters fall back to name
 * lookups outside play mode, and the ground mask of Default plus Hero is built once and cached.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LayerManager : MonoBehaviour
{
	private void Awake()
	{
		// NameToLayer returns -1 for any layer name that is not defined in the project settings.
		LayerManager.defaultLayer = LayerMask.NameToLayer("Default");
		LayerManager.disabledLayer = LayerMask.NameToLayer("Disabled");
		LayerManager.uiLayer = LayerMask.NameToLayer("UI");
		LayerManager.uiOverlayLayer = LayerMask.NameToLayer("UIOverlay");
		LayerManager.uiPopupLayer = LayerMask.NameToLayer("UIPopup");
		LayerManager.transparentFXLayer = LayerMask.NameToLayer("TransparentFX");
		LayerManager.ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
		LayerManager.heroLayer = LayerMask.NameToLayer("Hero");
		LayerManager.enemyDangerBulletLayer = LayerMask.NameToLayer("EnemyDangerBullet");
		LayerManager.bulletTravelLayer = LayerMask.NameToLayer("BulletTravel");
		LayerManager.enemyBulletTravelLayer = LayerMask.NameToLayer("EnemyBulletTravel");
		// These statics take the inspector values, and any LayerManager that wakes later
		// overwrites all of them.
		LayerManager.enemyBulletObstructionLayerMask = this.enemyBulletObstructionLayers;
		LayerManager.heroShootableLayerMask = this.heroShootableLayers;
		LayerManager.autoAimAlwaysHitLayerMask = this.autoAimAlwaysHitLayers;
		LayerManager.autoAimLayerMask = this.autoAimLayers;
		LayerManager.comboPropLayerMask = this.comboPropLayers;
		LayerManager.heroLayerMask = this.heroLayers;
		LayerManager.explosionBlockingLayerMask = this.explosionBlockingLayers;
		LayerManager.collisionFXLayerMask = this.collisionFXLayers;
		LayerManager.explodableLayerMask = this.explodableLayers;
	}

	public static int GetDisabledLayer()
	{
		// In edit mode the cached index may never have been set, so the name is looked up on every
		// call.
		if (Application.isPlaying)
		{
			return LayerManager.disabledLayer;
		}
		return LayerMask.NameToLayer("Disabled");
	}

	public static int GetUILayer()
	{
		if (Application.isPlaying)
		{
			return LayerManager.uiLayer;
		}
		return LayerMask.NameToLayer("UI");
	}

	/// <summary>
	/// Runs once, on the first GetGroundLayerMask call, whether in play mode or edit mode.
	/// </summary>
	private static void Initialise()
	{
		LayerManager.initialised = true;
		LayerManager.groundLayerMaskCache = LayerMaskUtility.NamesToMask(new string[]
		{
			"Default",
			"Hero"
		});
	}

	public static LayerMask GetGroundLayerMask()
	{
		if (!LayerManager.initialised)
		{
			LayerManager.Initialise();
		}
		// Outside play mode the mask is rebuilt on each call instead of being read from the cache.
		if (Application.isPlaying)
		{
			return LayerManager.groundLayerMaskCache;
		}
		return LayerMaskUtility.NamesToMask(new string[]
		{
			"Default",
			"Hero"
		});
	}

	public static int disabledLayer;

	public static int defaultLayer;

	public static int uiLayer;

	public static int uiOverlayLayer;

	public static int uiPopupLayer;

	public static int transparentFXLayer;

	public static int ignoreRaycastLayer;

	/// <summary>
	/// Each static mask below is paired with an instance field of similar name, which feeds it in
	/// Awake.
	/// </summary>
	public static ProxyLayerMask heroShootableLayerMask;

	public ProxyLayerMask heroShootableLayers;

	public static ProxyLayerMask autoAimLayerMask;

	public ProxyLayerMask autoAimLayers;

	public static ProxyLayerMask comboPropLayerMask;

	public ProxyLayerMask comboPropLayers;

	public static ProxyLayerMask autoAimAlwaysHitLayerMask;

	public ProxyLayerMask autoAimAlwaysHitLayers;

	public static ProxyLayerMask heroLayerMask;

	public ProxyLayerMask heroLayers;

	public static ProxyLayerMask explodableLayerMask;

	public ProxyLayerMask explodableLayers;

	public static ProxyLayerMask explosionBlockingLayerMask;

	public ProxyLayerMask explosionBlockingLayers;

	public static ProxyLayerMask collisionFXLayerMask;

	public ProxyLayerMask collisionFXLayers;

	public static ProxyLayerMask enemyBulletObstructionLayerMask;

	public ProxyLayerMask enemyBulletObstructionLayers;

	public static int heroLayer;

	public static int enemyDangerBulletLayer;

	public static int bulletTravelLayer;

	public static int enemyBulletTravelLayer;

	private static bool initialised;

	private static LayerMask groundLayerMaskCache;
}
