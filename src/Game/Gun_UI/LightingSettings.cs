/*
 * Applies inspector lighting and fog values to Unity's RenderSettings and to global shader
 * properties, and moves the fog band forward as the hero gets ahead of a fog origin. OnEnable
 * registers the current instance and caches shader property IDs, which Start then uses to apply
 * everything once. In the editor, Update reapplies all settings each frame; in a player it only
 * recomputes fog distances.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class LightingSettings : MonoBehaviour
{
	[Header("Lighting Settings")]
	public Color ambientLight = Color.white;
	[Range(0, 10)]
	public float ambientIntensity = 1;

	public Color shadowColor = Color.black;
	[Range(1, 5)]
	public float shadowStrength = 1;
	[Range(1, 10)]
	public float shadowSharpness = 1;

	[Range(0, 1)]
	public float rimLightStrength = 0.5f;
	[Range(0, 1)]
	public float heroRimLightStrength = 0.5f;

	[Range(0, 1)]
	public float heroLightStrength = 1;

	[Header("Global Shader Textures")]
	public Texture rimLight;
	public Texture heroRimLight;

	[Header("Fog Settings")]
	public bool enableFog = true;
	public Color fogColour = Color.white;
	public FogMode fogMode = FogMode.Linear;
	[Header("Exponential Fog Mode Setting")]
	public float fogDensity = 0.01f;
	[Header("Linear Fog Mode Settings")]
	public float fogStartDistance = 100f;
	public float fogEndDistance = 500f;
	[Header("Defaults to Camera.main")]
	public string fogOriginObjectTag = "";
	public bool userHeroFogOffset = true;

	private GameObject fogOriginObject;

	/// <summary>
	/// These IDs are static and shared by all instances. OnEnable fills them, so it must run before
	/// SetLightingParameters reads them.
	/// </summary>
	private static int shadowColourID;
	private static int shadowStrengthID;
	private static int shadowSharpnessID;

	private static int rimLightID;
	private static int rimLightStrengthID;

	private static int heroRimLightID;
	private static int heroRimLightStrengthID;

	private static int heroLightStrengthID;

	private static int fogStartDistanceID;
	private static int fogInverseDistanceID;

	private static LightingSettings instance;

	private Hero hero;

	private float lastFogStart = 0;
	private float lastFogEnd = 0;

	void OnEnable()
	{
		// In play mode the previously registered instance's whole GameObject is destroyed, so the
		// newest enabled component wins. In the editor the reference is only replaced.
		if (instance != null && Application.isPlaying)
		{
			Destroy(instance.gameObject);
		}

		instance = this;

		shadowColourID = Shader.PropertyToID("_ShadowColor");
		shadowStrengthID = Shader.PropertyToID("_ShadowStrength");
		shadowSharpnessID = Shader.PropertyToID("_ShadowSharpness");

		rimLightID = Shader.PropertyToID("_RimLight");
		rimLightStrengthID = Shader.PropertyToID("_RimLightStrength");

		heroRimLightID = Shader.PropertyToID("_HeroRimLight");
		heroRimLightStrengthID = Shader.PropertyToID("_HeroRimLightStrength");
		heroLightStrengthID = Shader.PropertyToID("_HeroLightStrength");

		fogStartDistanceID = Shader.PropertyToID("_FogStartDistance");
		fogInverseDistanceID = Shader.PropertyToID("_FogInverseDistance");
	}

	void Start()
	{
		if (Application.isPlaying)
		{
			if (rimLight == null)
			{
				Debug.LogError("No rim light texture set for level.", gameObject);
			}
			if (heroRimLight == null)
			{
				Debug.LogError("No hero rim light texture set for level.", gameObject);
			}
		}

		if (!string.IsNullOrEmpty(fogOriginObjectTag))
		{
			fogOriginObject = CachedUniqueTagObjectMap.GetObject(fogOriginObjectTag);
		}

		SetLightingParameters();
	}

	void SetLightingParameters()
	{
		Shader.SetGlobalColor(shadowColourID, shadowColor);
		Shader.SetGlobalFloat(shadowStrengthID, shadowStrength);
		Shader.SetGlobalFloat(shadowSharpnessID, shadowSharpness);

		// LightingController.defaultAmbientLight receives the same colour, and the flat mode makes
		// RenderSettings use this single colour.
		LightingController.defaultAmbientLight = ambientLight;
		RenderSettings.ambientMode = AmbientMode.Flat;
		RenderSettings.ambientLight = ambientLight;
		RenderSettings.ambientIntensity = ambientIntensity;

		Shader.SetGlobalTexture(rimLightID, rimLight);
		Shader.SetGlobalFloat(rimLightStrengthID, rimLightStrength);

		Shader.SetGlobalTexture(heroRimLightID, heroRimLight);
		Shader.SetGlobalFloat(heroRimLightStrengthID, heroRimLightStrength);

		Shader.SetGlobalFloat(heroLightStrengthID, heroLightStrength);

		RenderSettings.fog = enableFog;
		RenderSettings.fogColor = fogColour;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogMode = fogMode;

		SetFogDistance();
	}

	void Update()
	{
		// Application.isEditor is also true during editor play mode, so there the full parameter
		// set, which ends in SetFogDistance, is reapplied each frame.
		if (Application.isEditor)
		{
			SetLightingParameters();
			return;
		}

		SetFogDistance();
	}

	void SetFogDistance()
	{
		// The hero lookup is retried on each call until one is found, and is cached after that.
		if (hero == null)
		{
			hero = Hero.GetHero();
		}

		float heroDistOffset = 0;

		if (userHeroFogOffset && hero != null)
		{
			GameObject fogOrigin = fogOriginObject;

			if (fogOrigin == null && Camera.main != null)
			{
				fogOrigin = Camera.main.gameObject;
			}

			if (fogOrigin != null)
			{
				Vector3 diff = hero.transform.position - fogOrigin.transform.position;
				// The magnitude times the dot product of the normalised difference with forward
				// equals the hero's distance along the origin's forward axis. For example, a hero
				// 20 units straight ahead gives 20, and one behind gives a negative value.
				heroDistOffset = diff.magnitude * Vector3.Dot(diff.normalized, fogOrigin.transform.forward);
			}
		}

		// Negative offsets are clamped to zero. With the default values and an offset of 20, start
		// is 100 + 20 - 15 = 105 and end is 505.
		float newFogStart = fogStartDistance + Mathf.Max(0, heroDistOffset) - 15;
		float newFogEnd = fogEndDistance + Mathf.Max(0, heroDistOffset) - 15;
		bool fogChanged = false;

		// The 0.1 threshold skips rewriting state for tiny movements. Because lastFogStart starts
		// at 0, the first call writes any start that is more than 0.1 from zero.
		if (Mathf.Abs(lastFogStart - newFogStart) > 0.1f)
		{
			lastFogStart = newFogStart;
			RenderSettings.fogStartDistance = newFogStart;
			Shader.SetGlobalFloat(fogStartDistanceID, newFogStart);
			fogChanged = true;
		}

		if (Mathf.Abs(lastFogEnd - newFogEnd) > 0.1f)
		{
			lastFogEnd = newFogEnd;
			RenderSettings.fogEndDistance = newFogEnd;
			fogChanged = true;
		}

		if (fogChanged)
		{
			// Fog alpha is divided by the band width, which is floored at 1 to avoid a zero or
			// negative span. For example, alpha 1 over 505 - 105 gives 0.0025.
			float newFogInverseDistance = (fogColour.a / Mathf.Max(1, newFogEnd - newFogStart));
			Shader.SetGlobalFloat(fogInverseDistanceID, newFogInverseDistance);
		}
	}

	void OnDrawGizmos()
	{
		// In edit mode, gizmo drawing drives Update, so lighting refreshes whenever the scene view
		// repaints.
		if (Application.isPlaying)
		{
			return;
		}
		
		Update();
	}
}
