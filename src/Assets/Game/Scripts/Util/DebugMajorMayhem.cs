using AlmostEngine.Screenshot;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugMajorMayhem : MonoBehaviour
{
  public bool cinematicMode;
  public bool screenshotMode;
  public bool pgScreenshotMode;
  public bool setAudioMute;
  public bool muteMusic;
  public bool muteSoundEffects;
  public PodiumMenuBackground endPodiumPrefab;
  private static DebugMajorMayhem instance;
  private static PodiumMenuBackground podium;
  private static bool uiHidden;
  public ScreenshotManager screenshotManagerPrefab;
  private ScreenshotManager screenshotManagerInstance;
  public static bool ForceDebug;

  public static bool IsDebugBuild => Debug.isDebugBuild || DebugMajorMayhem.ForceDebug;

  public static bool PGScreenshotMode => Application.isEditor && (UnityEngine.Object) DebugMajorMayhem.instance != (UnityEngine.Object) null && DebugMajorMayhem.instance.screenshotMode && DebugMajorMayhem.instance.pgScreenshotMode;

  public static bool ScreenshotMode => Application.isEditor && (UnityEngine.Object) DebugMajorMayhem.instance != (UnityEngine.Object) null && DebugMajorMayhem.instance.screenshotMode;

  public static bool CinematicMode => DebugMajorMayhem.ScreenshotMode || (UnityEngine.Object) DebugMajorMayhem.instance != (UnityEngine.Object) null && DebugMajorMayhem.instance.cinematicMode;

  public static void ToggleCinematicMode()
  {
    if (!((UnityEngine.Object) DebugMajorMayhem.instance != (UnityEngine.Object) null))
      return;
    DebugMajorMayhem.instance.cinematicMode = !DebugMajorMayhem.instance.cinematicMode;
  }

  private void Start()
  {
    DebugMajorMayhem.instance = this;
    if (!DebugMajorMayhem.IsDebugBuild)
      return;
    if (setAudioMute)
    {
      AudioVolumeControl.GetInstance().MuteMusic(muteMusic);
      AudioVolumeControl.GetInstance().MuteSFX(muteSoundEffects);
    }
    LevelController.onLevelStart += new System.Action(OnStartMission);
  }

  private void OnStartMission() => DebugMajorMayhem.podium = UnityEngine.Object.FindObjectOfType<PodiumMenuBackground>();

  private void Update()
  {
  }

  private void HideUI()
  {
    DebugMajorMayhem.uiHidden = !DebugMajorMayhem.uiHidden;
    Camera[] componentsInChildren = UIMenuManager.GetInstance().GetComponentsInChildren<Camera>(true);
    for (int index = 0; index < componentsInChildren.Length; ++index)
      componentsInChildren[index].enabled = !DebugMajorMayhem.uiHidden;
  }

  public static void SkipLevel()
  {
    if ((UnityEngine.Object) DebugMajorMayhem.instance == (UnityEngine.Object) null || (UnityEngine.Object) DebugMajorMayhem.instance.endPodiumPrefab == (UnityEngine.Object) null)
      GameModeController.CompleteLevel();
    else
      DebugMajorMayhem.SpawnPodium();
  }

  public static void SpawnPodium()
  {
    Hero hero = Hero.GetHero();
    DebugMajorMayhem.podium = UnityEngine.Object.Instantiate<PodiumMenuBackground>(DebugMajorMayhem.instance.endPodiumPrefab, hero.transform.position, Quaternion.identity);
    DebugMajorMayhem.podium.transform.position -= DebugMajorMayhem.podium.heroAttachNode.position - DebugMajorMayhem.podium.transform.position;
    hero.SetAttachPoint((Transform) null);
    hero.OverrideSpeed(false, 5f);
    hero.transform.position = DebugMajorMayhem.podium.heroAttachNode.position;
    hero.Respawn();
  }

  public static void ResetGame()
  {
    LoadSaveManager.ActiveUserID = "";
    LoadSaveManager.NewGame();
    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != SceneHelper.Index(Scene.Beach01))
    {
      LevelDefinition levelDefinition = LevelController.GetLevelDefinition(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
      if ((UnityEngine.Object) levelDefinition != (UnityEngine.Object) null)
        levelDefinition.Unlock();
      LevelController.SetSelectedLevel(levelDefinition);
    }
    LoadSaveManager.Save();
  }

  public static void StartNewUserFlow()
  {
    LoadSaveManager.ActiveUserID = "";
    LoadSaveManager.NewGame();
    LoadSaveManager.Save();
    LoadingController.LoadScene(Scene.SplashScene.ToString(), UIMenuManager.TransitionType.Forward, new System.Action(() => UIMenuManager.GetInstance().TransitionToMenu("", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear)), "");
  }
}
