using UnityEngine;

#if !UNITY_SWITCH
public class HeroArmourController : MonoBehaviour
{
	#region Members
	public ArmourPiece defaultArmour;

	public Hero hero;
	public HeroCostume costume;
	public HeroInvulnerability invulnerability;
	public Shootable shootable;

	public System.Action onGainedArmour;
	public System.Action onLostArmour;
	public System.Action onArmourChanged;

	public Callout comboLost;

	int invincibleCounter = 0;

	ArmourPiece[] wigs = new ArmourPiece[HeroArmourHelper.Int(WigId.Count)];
	ArmourPiece fullWig;
	ArmourPiece hatWig;
	ArmourPiece helmetWig;
	
	ArmourPiece[] armourPieces = new ArmourPiece[HeroArmourHelper.Int(ArmourPieceId.Count)];

	bool isAlive = true;

	static int currentArmourLevel = 3;

	// Cached indicies for convenience
	int lastArmourIndex = 0;
	int fullArmourIndex = 0;

	public ArmourPiece[] ArmourPieces
	{
		get { return armourPieces; }
	}

	public int FullArmourIndex
	{
		get { return fullArmourIndex; }
	}

	public bool Invincible
	{
		get { return invincibleCounter > 0; }
		set
		{
			bool wasInvincible = Invincible;
			if (value == true)
				invincibleCounter++;
			else if (wasInvincible)
				invincibleCounter--;

			if (!wasInvincible && Invincible)
			{
				AddArmourPiece(ArmourPieceId.RoboMayhem);
				ApplyArmourToHero();
			}
			else if (wasInvincible && !Invincible)
			{
				RemoveArmourPiece(ArmourPieceId.RoboMayhem, false);

				ApplyArmourToHero();
			}
		}
	}
	#endregion

	#region Apply Armour
	void ApplyArmourToHero()
	{
		Material material = null;
		Mesh mesh = null;
		HeroAvatar avatar = null;

		bool showDefaultHeroAttachment = true;

		if (armourPieces[HeroArmourHelper.Int(ArmourPieceId.RoboMayhem)] != null)
		{
			showDefaultHeroAttachment = false;
		}

		WigId wigId = WigId.FullWig;
		for (int i = 0; i < HeroArmourHelper.Int(ArmourPieceId.Count); ++i)
		{
			if (armourPieces[i] != null)
			{
				if (armourPieces[i].heroAvatar != null && avatar == null)
				{
					avatar = armourPieces[i].heroAvatar;
				}

				if (armourPieces[i].material != null || armourPieces[i].heroMesh != null)
				{
					material = armourPieces[i].material;
					mesh = armourPieces[i].heroMesh;
				}

				armourPieces[i].ShowAttachment(showDefaultHeroAttachment || i == HeroArmourHelper.Int(ArmourPieceId.RoboMayhem));
				wigId = armourPieces[i].wigId;
			}
		}

		// Activate the (active) wig, and deactivate the rest
		for (int i = 0; i < wigs.Length; i++)
		{
			if (wigs[i] != null)
			{
				wigs[i].ShowAttachment(HeroArmourHelper.Int(wigId) == i);
			}
		}

		if (avatar != null)
		{
			avatar.SetAvatar();
		}
		else
		{
			hero.ResetHeroAvatar();
		}

		SkinnedMeshRenderer heroRenderer = hero.Renderer;

		// Reset to default material if no armour
		if (material == null)
		{
			material = defaultArmour.material;
		}

		Texture muzzleLightTexture = heroRenderer.sharedMaterial.GetTexture(Constants.ShaderProperties.MuzzleLightTextureId);
		float muzzleLightStrength = heroRenderer.sharedMaterial.GetFloat(Constants.ShaderProperties.MuzzleLightStengthId);

		Material materialInstance = new Material(material);
		materialInstance.SetTexture(Constants.ShaderProperties.MuzzleLightTextureId, muzzleLightTexture);
		materialInstance.SetFloat(Constants.ShaderProperties.MuzzleLightStengthId, muzzleLightStrength);

		heroRenderer.material = materialInstance;
		

		// Reset to default mesh if no armour
		if (mesh == null)
		{
			mesh = defaultArmour.heroMesh;
		}

		heroRenderer.sharedMesh = mesh;

		if (onArmourChanged != null) { onArmourChanged(); }
	}

	/// <summary>
	/// Removes all the current armour mesh from the hero. This does not destroy the armour pieces, only the renderers
	/// being controlled by the hero.
	/// </summary>
	public void DetachAllArmour()
	{
		for (int i = 0; i < HeroArmourHelper.Int(ArmourPieceId.Count); ++i)
		{
			if (armourPieces[i] != null)
			{
				armourPieces[i].Attach(transform);
				hero.rendererExtra.StopControllingVisibility(armourPieces[i].renderers);
			}
		}

		for (int i = 0; i < wigs.Length; i++)
		{
			if (wigs[i] != null)
			{
				wigs[i].Attach(transform);
				hero.rendererExtra.StopControllingVisibility(wigs[i].renderers);
			}
		}
	}

	/// <summary>
	/// Attaches the given armour piece, if present, to its attach point on the hero.
	/// </summary>
	void AttachArmourPiece(ArmourPieceId armourPieceId)
	{
		int i = armourPieceId.Int();
		if (armourPieces[i] != null)
		{
			if (i == HeroArmourHelper.Int(ArmourPieceId.Helmet))
			{
				armourPieces[i].Attach(hero.GetAttachPoint(armourPieces[i].attachPoint), hero.GetHelmetOffset(armourPieces[i].attachPoint));
			}
			else
			{
				armourPieces[i].Attach(hero.GetAttachPoint(armourPieces[i].attachPoint));
			}
			hero.rendererExtra.ControlVisibility(armourPieces[i].renderers);
		}
	}

	public void AttachAllArmour()
	{
		for (int i = 0; i < HeroArmourHelper.Int(ArmourPieceId.Count); ++i)
		{
			AttachArmourPiece((ArmourPieceId)i);
		}

		for (int i = 0; i < wigs.Length; i++)
		{
			if (wigs[i] != null)
			{
				wigs[i].Attach(hero.GetAttachPoint(wigs[i].attachPoint));
				hero.rendererExtra.ControlVisibility(wigs[i].renderers);
			}
		}
	}
	#endregion

	#region Armour Pieces
	void AddArmourPiece(ArmourPieceId armourPieceId)
	{
		int armourPieceIndex = armourPieceId.Int();

		if (armourPieces[armourPieceIndex] != null)
		{
			RemoveArmourPiece(armourPieceId, false);
		}

		if (costume.ArmourPieces[armourPieceIndex] == null)
		{
			return;
		}

		GameObject go = (GameObject)Instantiate(costume.ArmourPieces[armourPieceIndex].gameObject, Vector3.zero, Quaternion.identity);
		go.transform.parent = transform;

		ArmourPiece armourPiece = go.GetComponent<ArmourPiece>();
		armourPieces[armourPieceIndex] = armourPiece;

		AttachArmourPiece(armourPieceId);
	}

	void RemoveArmourPiece(ArmourPieceId armourPieceId, bool flyOffEffect = true)
	{
		int i = armourPieceId.Int();
		if (armourPieces == null || armourPieces.Length <= i)
		{
			return;
		}

		if (armourPieces[i] != null)
		{
			if (flyOffEffect)
			{
				armourPieces[i].SpawnFlyOffEffect(hero);
			}
			hero.rendererExtra.StopControllingVisibility(armourPieces[i].renderers);
			Destroy(armourPieces[i].gameObject);
			armourPieces[i] = null;
		}
	}

	void AddWig(WigId wigId)
	{
		int i = wigId.Int();
		if (wigs[i] != null)
		{
			RemoveWig(wigId);
		}

		if (costume.Wigs[i] == null)
		{
			return;
		}

		GameObject wigObj = (GameObject)Instantiate(costume.Wigs[i].gameObject, Vector3.zero, Quaternion.identity);
		wigObj.transform.parent = transform;

		ArmourPiece wig = wigObj.GetComponent<ArmourPiece>();
		wig.Attach(hero.GetAttachPoint(wig.attachPoint));
		wigs[i] = wig;
		hero.rendererExtra.ControlVisibility(wig.renderers);
	}

	void RemoveWig(WigId wigId)
	{
		int i = wigId.Int();
		if (wigs == null || wigs.Length <= i)
		{
			return;
		}

		if (wigs[i] != null)
		{
			hero.rendererExtra.StopControllingVisibility(wigs[i].renderers);
			Destroy(wigs[i].gameObject);
			wigs[i] = null;
		}
	}

	void RemoveTopLayerArmour(bool flyOffEffect = true)
	{
		for (int i = fullArmourIndex; i >= lastArmourIndex; i--)
		{
			if (armourPieces[i] != null)
			{
				RemoveArmourPiece((ArmourPieceId)i, flyOffEffect);
				break;
			}
		}
		ApplyArmourToHero();

		currentArmourLevel = ArmourLevel;

		if (onLostArmour != null) { onLostArmour(); }
	}

	public void AddLowestLayerArmour()
	{
		CancelInvoke();

		if (isAlive == false)
		{
			isAlive = true;
			HeroMovementStateTrigger.TriggerCheckpoint(isAlive);
		}
		else
		{
			for (int i = lastArmourIndex; i <= fullArmourIndex; i++)
			{
				if (armourPieces[i] == null)
				{
					AddArmourPiece((ArmourPieceId)i);
					break;
				}
			}
		}
		ApplyArmourToHero();

		currentArmourLevel = ArmourLevel;

		if (onGainedArmour != null) { onGainedArmour(); }
	}
	#endregion

	#region Unity Event Functions
	void Awake()
	{
		lastArmourIndex = ArmourPieceId.Kevlar.Int();
		fullArmourIndex = ArmourPieceId.Helmet.Int();

		LoadoutManager.onKevlarChanged += OnArmourItemChanged;
		LoadoutManager.onHelmetChanged += OnArmourItemChanged;
	}

	void Start()
	{
		shootable.onImpact += OnShootableImpact;
		costume.onCostumeChanged += OnCostumeChanged;
		int startingArmourLevel = currentArmourLevel;
		ResetArmour();
		SetArmourLevel(startingArmourLevel);
	}

	void OnDestroy()
	{
		if (shootable != null)
		{
			shootable.onImpact -= OnShootableImpact;
		}
		if (costume != null)
		{
			costume.onCostumeChanged -= OnCostumeChanged;
		}

		LoadoutManager.onKevlarChanged -= OnArmourItemChanged;
		LoadoutManager.onHelmetChanged -= OnArmourItemChanged;
	}

	void OnShootableImpact(ImpactResult impactInfo)
	{
		Damage();
	}
	#endregion

	#region Damage
	public void Damage()
	{
		if (hero == null)
		{
			Debug.LogError("Trying to damage null hero?");
			return;
		}

		Transform impactTransform = hero.transform;
		Transform chestTransform = hero.GetAttachPoint(HeroAttachPointId.Chest);
		if (chestTransform != null)
		{
			impactTransform = chestTransform;
		}

		Camera camera = Camera.main;
		if (HeroCamera.Instance != null && HeroCamera.Instance.cameraNode != null)
		{
			camera = HeroCamera.Instance.cameraNode;
		}

		if (camera != null && impactTransform != null)
		{
			ImpactEffect(impactTransform.position, Quaternion.LookRotation(camera.transform.forward));
		}

		DamageInternal();
	}

	void DamageInternal()
	{
		if (Invincible) { return; }
		if (!IsAlive) { return; }
		if (hero.GamePlayState == HeroGamePlayState.Revive || hero.GamePlayState == HeroGamePlayState.Podium) { return; }

		if (ComboCounter.IsComboActive())
		{
			ObjectPoolManager.InstantiatePooled(comboLost, hero.aimOrigin.position, Quaternion.identity);
		}
		Objective.TriggerObjectiveEvent("HeroDamage", 1);

		StatHelper.IncrementStat(StatID.LevelHeroDamage);

		if (HasArmour)
		{
			invulnerability.Invulnerable();
			RemoveTopLayerArmour();

			hero.Hurt();
		}
		else
		{
			UIMenuManager.GetInstance().TransitionToMenu("", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push);
			StatHelper.IncrementStat(StatID.LevelHeroDeaths);

			isAlive = false;

			hero.Hurt();
			hero.PlayDeathAnimation();

			hero.Death();

			Invoke("GameOver", 2.0f);
		}
	}

	public void ImpactEffect(Vector3 position, Quaternion rotation)
	{
		// Play the hurt effect when hit while alive, unless an armour piece provides its own impact effect
		GameObject effect = null;
		if (!Invincible && IsAlive)
		{
			effect = hero.hurtEffect;
		}

		for (int i = armourPieces.Length - 1; i >= 0; i--)
		{
			if (armourPieces[i] != null && armourPieces[i].impactEffect != null)
			{
				effect = armourPieces[i].impactEffect;
				break;
			}
		}

		if (effect != null)
		{
			EffectManager.SpawnEffect(effect, position, rotation, hero.transform);
		}
	}

	void GameOver()
	{
		GameModeController.GameOver();
	}
	#endregion

	#region Armour Level
	public bool HasArmourPiece(ArmourPieceId armourPieceId)
	{
		return armourPieces[armourPieceId.Int()] != null;
	}

	public void Revive()
	{
		isAlive = true;
		hero.Revive();
	}

	public bool IsAlive
	{
		get { return isAlive; }
		set { isAlive = value; }
	}

	public bool HasArmour
	{
		get
		{
			return armourPieces[lastArmourIndex] != null;
		}
	}

	public bool FullArmour
	{
		get
		{
			return armourPieces[fullArmourIndex] != null;
		}
	}

	public int ArmourLevel
	{
		get
		{
			for (int i = fullArmourIndex; i >= lastArmourIndex; i--)
			{
				if (armourPieces[i] != null)
				{
					return i;
				}
			}
			return lastArmourIndex - 1;
		}
	}

	public void SetArmourLevel(int level)
	{
		for (int i = 0; i <= fullArmourIndex; i++)
		{
			if (i <= level && armourPieces[i] == null)
			{
				AddArmourPiece((ArmourPieceId)i);
			}
			if (i > level && armourPieces[i] != null)
			{
				RemoveArmourPiece((ArmourPieceId)i, false);
			}
		}
		ApplyArmourToHero();
	}

	void AddWigs()
	{
		for (int i = 0; i < wigs.Length; i++)
		{
			WigId wigId = (WigId)i;
			AddWig(wigId);
		}
	}

	public void OnCostumeChanged()
	{
		for (int i = 0; i < armourPieces.Length; i++)
		{
			if (armourPieces[i] != null)
			{
				AddArmourPiece((ArmourPieceId)i);
			}
		}

		AddWigs();

		ApplyArmourToHero();
	}

	void OnArmourItemChanged(bool newItemEffect)
	{
		SetArmourLevel(ArmourLevel);
	}

	public void ResetArmour()
	{
		CancelInvoke();

		for (int i = 0; i < armourPieces.Length; i++)
		{
			ArmourPieceId armourPieceId = (ArmourPieceId)i;
			if (armourPieceId != ArmourPieceId.RoboMayhem)
				AddArmourPiece(armourPieceId);
		}

		AddWigs();

		currentArmourLevel = ArmourLevel;
		ApplyArmourToHero();
	}
	#endregion
}
#endif
