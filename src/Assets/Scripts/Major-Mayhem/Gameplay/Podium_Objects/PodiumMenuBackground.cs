/*
 * Drives the hero podium backdrop behind the menus. Awake registers the scene instance, and static
 * methods then set the camera framing, the hero's podium animation blend, a fail desaturation
 * amount and the podium sound's volume. The Set methods cut the camera and snap the blend and
 * desaturation straight to their targets. The TransitionTo methods cross-fade the camera and only
 * set targets, which Update moves toward each frame. The hero, the current camera settings and the
 * blend values are static, and every public static method except both TransitionToState overloads
 * returns early when no instance has woken.
 */
using UnityEngine;

public class PodiumMenuBackground : MonoBehaviour
{
  /// <summary>
  /// Set in Awake; every static method acts on the object stored here.
  /// </summary>
  private static PodiumMenuBackground instance;
  public Animator animator;
  public AnimationClip podiumClip;
  public HeroAnimationStates podiumAnimationState = HeroAnimationStates.Podium;
  public Transform heroAttachNode;
  public HeroCameraSettingsData defaultCamera = new HeroCameraSettingsData();
  public HeroCameraSettingsData tallyCamera = new HeroCameraSettingsData();
  public HeroCameraSettingsData armouryCamera = new HeroCameraSettingsData();
  public HeroCameraSettingsData customeCamera = new HeroCameraSettingsData();
  public HeroCameraSettingsData mapCamera = new HeroCameraSettingsData();
  public HeroCameraSettingsData survivalLevelsCamera = new HeroCameraSettingsData();
  /// <summary>
  /// Names the camera settings field that the last state method chose.
  /// TransitionsToSurvivalLevelsState leaves it as it was.
  /// </summary>
  public string liveEditState = "";
  public LightingSettings armouryLightingSettings;
  public SoundEffectDefinition podiumSound;
  public Renderer sunBurst;
  public bool includeHeroInBackground;
  /// <summary>
  /// In the editor, when set, Update cuts the camera to the current settings every frame, so
  /// inspector edits show at once.
  /// </summary>
  public bool liveEditMode;
  private SoundEffectInstance podiumSoundInstance;
  /// <summary>
  /// True after SetMapState or TransitionsToMapState. TransitionToArmouryState reads it to cut,
  /// rather than cross-fade, when leaving the map.
  /// </summary>
  private bool mapState;
  /// <summary>
  /// Applied to the podium sound each Update. It is 1 for the armoury, tally and survival levels
  /// states, 0.5 for the costume state, and 0 for the map state and right after PlaySound.
  /// </summary>
  private float volumeTarget;
  /// <summary>
  /// Target for the hero animator's PodiumMenuState float: the PodiumMenuStates value cast to
  /// float. currentPodiumState chases it in Update.
  /// </summary>
  private static float targetPodiumState;
  private static float currentPodiumState;
  private static Hero hero;
  private static HeroCameraSettingsData currentCameraSettings;
  /// <summary>
  /// 1 for the Fail state and 0 otherwise. heroDesaturation follows it and is written to the global
  /// fail desaturation shader value.
  /// </summary>
  private static float targetDesaturation;
  private static float heroDesaturation;

  /// <summary>
  /// True only when an instance has woken and Hero.GetHero returns a hero.
  /// </summary>
  public static bool Exists
  {
    get
    {
      if (PodiumMenuBackground.instance == null)
        return false;
      return Hero.GetHero() != null;
    }
  }

  public static void SpawnArmouryLights()
  {
    if (PodiumMenuBackground.instance == null)
      return;
    // Instantiates a new copy of the armoury lighting object on each call. SetArmouryState and
    // SetSurvivalLevelsState both call it.
    Object.Instantiate<GameObject>(((Component) PodiumMenuBackground.instance.armouryLightingSettings).gameObject);
  }

  private void Awake() => PodiumMenuBackground.instance = this;

  private void Start()
  {
    // Clears the global desaturation first, so a tint left from an earlier fail does not show;
    // this runs even when no animator is set.
    Shader.SetGlobalFloat(Constants.ShaderProperties.FailDesaturationId, 0.0f);
    if (this.animator == null)
      return;
    PodiumMenuBackground.hero = Hero.GetHero();
    this.animator.Play(((Object) this.podiumClip).name);
    // Advancing 0.1 s poses the backdrop at once instead of leaving it at the clip's untouched
    // start.
    this.animator.Update(0.1f);
    // Blends the hero into the podium state over 0.2 s, then parents it to the podium node.
    PodiumMenuBackground.hero.TriggerAnimationState(this.podiumAnimationState, 0.0f, 0.2f);
    PodiumMenuBackground.hero.SetAttachPoint(this.heroAttachNode);
    HeroCamera.Instance.CrossFade(this.defaultCamera);
    // Starts the camera's podium sequence and ends it straight away; EndPodiumSequence also starts
    // the podium sound.
    HeroCamera.StartPodiumSequence();
    PodiumMenuBackground.EndPodiumSequence();
  }

  public static void EndPodiumSequence()
  {
    if (PodiumMenuBackground.instance == null)
      return;
    HeroCamera.EndPodiumSequence(PodiumMenuBackground.instance.includeHeroInBackground);
    PodiumMenuBackground.PlaySound();
  }

  private void OnDisable()
  {
    // Resets both desaturation values and the shader global, so the fail tint does not carry on
    // once this object is disabled.
    PodiumMenuBackground.heroDesaturation = 0.0f;
    PodiumMenuBackground.targetDesaturation = 0.0f;
    Shader.SetGlobalFloat(Constants.ShaderProperties.FailDesaturationId, 0.0f);
  }

  public static void PlaySound()
  {
    if (PodiumMenuBackground.instance == null)
      return;
    if (PodiumMenuBackground.instance.podiumSound != null)
    {
      // The reserved instance is kept until OnDestroy stops and releases it.
      PodiumMenuBackground.instance.podiumSoundInstance = SoundEffectManager.Play(PodiumMenuBackground.instance.podiumSound, ((Component) PodiumMenuBackground.instance).gameObject, 0.0f, 0.0f);
      PodiumMenuBackground.instance.podiumSoundInstance.Reserve();
    }
    PodiumMenuBackground.instance.volumeTarget = 0.0f;
    // The sound starts silent. Calling Update directly applies volume 0 now rather than on the
    // next frame; the later state methods raise volumeTarget.
    PodiumMenuBackground.instance.Update();
  }

  private void OnDestroy()
  {
    if (this.podiumSoundInstance == null)
      return;
    this.podiumSoundInstance.Stop();
    this.podiumSoundInstance.Release();
    this.podiumSoundInstance = (SoundEffectInstance) null;
  }

  public static void MuteSound(bool mute)
  {
    // Works only when the sound has a mixer group. Muting sets the mixer's exposed
    // FlagFlamesVolume parameter to -80 dB, the mixer floor, and unmuting sets it back to 0 dB.
    if (PodiumMenuBackground.instance == null || PodiumMenuBackground.instance.podiumSound == null || PodiumMenuBackground.instance.podiumSound.audioMixerGroup == null)
      return;
    if (mute)
      PodiumMenuBackground.instance.podiumSound.audioMixerGroup.audioMixer.SetFloat("FlagFlamesVolume", -80f);
    else
      PodiumMenuBackground.instance.podiumSound.audioMixerGroup.audioMixer.SetFloat("FlagFlamesVolume", 0.0f);
  }

  public static void SetArmouryState()
  {
    if (PodiumMenuBackground.instance == null)
      return;
    PodiumMenuBackground.SpawnArmouryLights();
    PodiumMenuBackground.instance.liveEditState = "armouryCamera";
    // Cuts instead of cross-fading, using the Victory blend.
    PodiumMenuBackground.SetState(PodiumMenuBackground.instance.armouryCamera, PodiumMenuStates.Victory);
    PodiumMenuBackground.instance.mapState = false;
    PodiumMenuBackground.instance.volumeTarget = 1f;
  }

  public static void TransitionToTallyState(PodiumMenuStates podiumState)
  {
    if (PodiumMenuBackground.instance == null)
      return;
    PodiumMenuBackground.instance.liveEditState = "tallyCamera";
    PodiumMenuBackground.TransitionToState(PodiumMenuBackground.instance.tallyCamera, podiumState);
    PodiumMenuBackground.instance.mapState = false;
    PodiumMenuBackground.instance.volumeTarget = 1f;
  }

  public static void TransitionToArmouryState()
  {
    if (PodiumMenuBackground.instance == null)
      return;
    // Coming from the map, the camera cuts and the armoury lights spawn, instead of the usual
    // cross-fade.
    if (PodiumMenuBackground.instance.mapState)
    {
      PodiumMenuBackground.SetArmouryState();
    }
    else
    {
      PodiumMenuBackground.instance.liveEditState = "armouryCamera";
      PodiumMenuBackground.TransitionToState(PodiumMenuBackground.instance.armouryCamera, PodiumMenuStates.Victory);
    }
    PodiumMenuBackground.instance.mapState = false;
    PodiumMenuBackground.instance.volumeTarget = 1f;
  }

  public static void TransitionsToCostumeState()
  {
    if (PodiumMenuBackground.instance == null)
      return;
    PodiumMenuBackground.instance.liveEditState = "customeCamera";
    PodiumMenuBackground.TransitionToState(PodiumMenuBackground.instance.customeCamera, PodiumMenuStates.Victory);
    PodiumMenuBackground.instance.mapState = false;
    PodiumMenuBackground.instance.volumeTarget = 0.5f;
  }

  public static void SetSurvivalLevelsState(PodiumMenuStates podiumState)
  {
    if (PodiumMenuBackground.instance == null)
      return;
    PodiumMenuBackground.SpawnArmouryLights();
    PodiumMenuBackground.instance.liveEditState = "survivalLevelsCamera";
    PodiumMenuBackground.SetState(PodiumMenuBackground.instance.survivalLevelsCamera, podiumState);
    PodiumMenuBackground.instance.mapState = false;
    PodiumMenuBackground.instance.volumeTarget = 1f;
  }

  public static void TransitionsToSurvivalLevelsState(PodiumMenuStates podiumState)
  {
    if (PodiumMenuBackground.instance == null)
      return;
    PodiumMenuBackground.TransitionToState(PodiumMenuBackground.instance.survivalLevelsCamera, podiumState);
    PodiumMenuBackground.instance.mapState = false;
    PodiumMenuBackground.instance.volumeTarget = 1f;
  }

  public static void SetMapState()
  {
    if (PodiumMenuBackground.instance == null)
      return;
    PodiumMenuBackground.instance.liveEditState = "mapCamera";
    PodiumMenuBackground.SetState(PodiumMenuBackground.instance.mapCamera, PodiumMenuStates.Victory);
    PodiumMenuBackground.instance.mapState = true;
    PodiumMenuBackground.instance.volumeTarget = 0.0f;
  }

  public static void TransitionsToMapState()
  {
    if (PodiumMenuBackground.instance == null)
      return;
    PodiumMenuBackground.instance.liveEditState = "mapCamera";
    PodiumMenuBackground.TransitionToState(PodiumMenuBackground.instance.mapCamera, PodiumMenuStates.Victory);
    PodiumMenuBackground.instance.mapState = true;
    PodiumMenuBackground.instance.volumeTarget = 0.0f;
  }

  /// <summary>
  /// Overwrites the settings' spline and point with the default camera's, so every state shares the
  /// default camera path. Example: if defaultCamera.point is null and its spline is set, point
  /// becomes the spline's transform. Then cross-fades; it needs an instance.
  /// </summary>
  public static void TransitionToState(HeroCameraSettingsData cameraSettings)
  {
    cameraSettings.spline = PodiumMenuBackground.instance.defaultCamera.spline;
    cameraSettings.point = PodiumMenuBackground.instance.defaultCamera.point;
    if (cameraSettings.point == null && PodiumMenuBackground.instance.defaultCamera.spline != null)
      cameraSettings.point = ((Component) PodiumMenuBackground.instance.defaultCamera.spline).transform;
    HeroCamera.Instance.CrossFade(cameraSettings);
  }

  public static void TransitionToState(
    HeroCameraSettingsData cameraSettings,
    PodiumMenuStates menuAnimationState)
  {
    PodiumMenuBackground.currentCameraSettings = cameraSettings;
    PodiumMenuBackground.hero = Hero.GetHero();
    // Sets targets only. Update moves toward them at 5 per second, so a change from Victory to
    // Fail fades desaturation from 0 to 1 in 0.2 s.
    PodiumMenuBackground.targetPodiumState = (float) menuAnimationState;
    if (menuAnimationState == PodiumMenuStates.Fail)
      PodiumMenuBackground.targetDesaturation = 1f;
    else
      PodiumMenuBackground.targetDesaturation = 0.0f;
    PodiumMenuBackground.TransitionToState(cameraSettings);
  }

  private static void SetState(
    HeroCameraSettingsData cameraSettings,
    PodiumMenuStates menuAnimationState)
  {
    // Copies the same camera path as TransitionToState but cuts the camera and restarts the podium
    // animation instantly.
    PodiumMenuBackground.currentCameraSettings = cameraSettings;
    cameraSettings.spline = PodiumMenuBackground.instance.defaultCamera.spline;
    cameraSettings.point = PodiumMenuBackground.instance.defaultCamera.point;
    if (cameraSettings.point == null && PodiumMenuBackground.instance.defaultCamera.spline != null)
      cameraSettings.point = ((Component) PodiumMenuBackground.instance.defaultCamera.spline).transform;
    PodiumMenuBackground.hero = Hero.GetHero();
    PodiumMenuBackground.hero.TriggerAnimationState(PodiumMenuBackground.instance.podiumAnimationState, 0.0f, 0.0f);
    HeroCamera.Instance.Cut(cameraSettings);
    // Writes current and target together, so Update has nothing left to interpolate and the
    // animator gets the final value at once.
    PodiumMenuBackground.currentPodiumState = PodiumMenuBackground.targetPodiumState = (float) (int) menuAnimationState;
    PodiumMenuBackground.hero.Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.PodiumMenuState), PodiumMenuBackground.currentPodiumState);
    if (menuAnimationState == PodiumMenuStates.Fail)
      PodiumMenuBackground.heroDesaturation = PodiumMenuBackground.targetDesaturation = 1f;
    else
      PodiumMenuBackground.heroDesaturation = PodiumMenuBackground.targetDesaturation = 0.0f;
  }

  private void Update()
  {
    if (this.podiumSoundInstance != null)
      this.podiumSoundInstance.Volume = this.volumeTarget;
    if (PodiumMenuBackground.hero == null)
      PodiumMenuBackground.hero = Hero.GetHero();
    // The step is deltaTime * 5. At 60 fps each frame moves about 0.083, so a change of 1 takes
    // 0.2 s, and MoveTowards never overshoots.
    PodiumMenuBackground.currentPodiumState = Mathf.MoveTowards(PodiumMenuBackground.currentPodiumState, PodiumMenuBackground.targetPodiumState, Time.deltaTime * 5f);
    PodiumMenuBackground.heroDesaturation = Mathf.MoveTowards(PodiumMenuBackground.heroDesaturation, PodiumMenuBackground.targetDesaturation, Time.deltaTime * 5f);
    // Until a hero exists, the values keep moving but are not applied.
    if (PodiumMenuBackground.hero != null)
    {
      Shader.SetGlobalFloat(Constants.ShaderProperties.FailDesaturationId, PodiumMenuBackground.heroDesaturation);
      PodiumMenuBackground.hero.Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.PodiumMenuState), PodiumMenuBackground.currentPodiumState);
    }
    if (!Application.isEditor || !this.liveEditMode)
      return;
    HeroCamera.Instance.Cut(PodiumMenuBackground.currentCameraSettings);
  }

  private void OnDrawGizmosSelected()
  {
    // Only in edit mode outside play: when a HeroCamera exists and the costume camera's preview
    // flag is on, previews those settings while this object is selected.
    if (!Application.isEditor || Application.isPlaying)
      return;
    HeroCamera objectOfType = Object.FindObjectOfType<HeroCamera>();
    if (objectOfType == null || !this.customeCamera.preview)
      return;
    objectOfType.PreviewSettings(this.customeCamera);
  }
}
