/*
 * Runs the startup sequence as one coroutine started from Start. It shows an optional channel
 * splash and a second splash for about two seconds each, plays the splash-on clip, additively
 * loads build scene 1 and then loads save data. When the tutorial unlock is absent it starts a new
 * game and loads and activates the tutorial level. After the splash-off clip, a first run plays a
 * half-speed intro clip and opens the HUD menu, while other runs transition to the main menu. Each
 * animation is waited out by a frame-by-frame countdown against Time.deltaTime.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SplashScreenController : MonoBehaviour
{
    public Animator animator;

    public AnimationClip splashOnAnimation;
    public AnimationClip splashOffAnimation;
    public AnimationClip splashIntroAnimation;

    public Camera splashCamera;
    public LevelDefinition tutorialLevelDefinition;
    public GameObject yodo1_splash;
    public GameObject taptap_splash;

    void Start()
    {
        
        // WaitForSeconds and the deltaTime countdowns run on scaled time, so a time scale of 0
        // would stall the whole sequence.
        Time.timeScale = 1f;

        StartCoroutine(SplashSequence());
    }
    
    IEnumerator SplashSequence()
    {

        
            
        // The channel splash appears only when the publish channel code matches and the object is
        // assigned, adding two seconds before the second splash.
        if (Yodo1U3dUtils.GetPublishChannelCode () == "taptap"&&taptap_splash!=null) {
                
            taptap_splash.SetActive (true);

            yield return new WaitForSeconds (2f);

            taptap_splash.SetActive (false);
        }

        if (yodo1_splash != null&&!yodo1_splash.activeSelf)
        {
            
            yodo1_splash.SetActive(true);
        }

        // This two-second wait happens even when the second splash object is null.
        yield return new WaitForSeconds (2f);

        if (yodo1_splash != null)
            yodo1_splash.SetActive (false);

        // Keeps the screen awake through loading until TimeController.SetSleepTimeout runs at the
        // end of either branch.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SetDefaultMenu.useDefaultMenu = false;
			
        yield return null;
			
        //splash on
        var waitForDelay = 0f;
        // A clip length of 0 skips the wait; a 1.5 second clip at 60 fps counts down over about 90
        // frames.
        var waitForAnim = splashOnAnimation.length;
        animator.Play(splashOnAnimation.name, 0, 0f);
        if(waitForAnim>0)
        {
            waitForDelay = waitForAnim;
            while (waitForDelay > 0f)
            {
                waitForDelay -= Time.deltaTime;
                yield return null;
            }
        }
			
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        // Additive mode keeps this splash scene and its coroutine alive while build scene 1 loads.
        UnityEngine.SceneManagement.SceneManager.LoadScene(1, LoadSceneMode.Additive);
			
        yield return null;
        yield return null;


        LoadSaveManager.RegisterCloudSaveDataManager(new CloudSaveDataManager());
        LoadSaveManager.Load();
			
        // First run is judged from the tutorial unlock after Load, so Load must come before this
        // check.
        var firstRun = !UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL");
			
        if (firstRun)
        {
            LoadSaveManager.NewGame();
            TutorialManager.MarkTutorialStart("TUTORIAL_LEVEL");
            LevelController.SetSelectedLevel(tutorialLevelDefinition);
            var async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(tutorialLevelDefinition.gameObject.name, LoadSceneMode.Additive);
			
            // SetActiveScene needs the tutorial scene fully loaded, so the async load is awaited
            // first.
            if (!async.isDone)
            {
                yield return async;
            }
					
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(tutorialLevelDefinition.gameObject.name));
        }
			
        //splash off
        animator.Play(splashOffAnimation.name, 0, 0f);
        waitForAnim = splashOffAnimation.length;
        if (waitForAnim > 0)
        {
            waitForDelay = waitForAnim;
            while (waitForDelay > 0f)
            {
                waitForDelay -= Time.deltaTime;
                yield return null;
            }
        }
			
        if (firstRun)
        {
            waitForAnim = UIMenuManager.GetInstance().TransitionToMenu("", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
            waitForDelay = waitForAnim;
            while (waitForDelay > 0f)
            {
                waitForDelay -= Time.deltaTime;
                yield return null;
            }
				
            animator.Play(splashIntroAnimation.name, 0, 0f);
            animator.speed = 0.5f;
            // At half speed the clip lasts twice as long, so a 3 second clip is waited out for 6
            // seconds.
            waitForAnim = splashIntroAnimation.length / animator.speed;
            if (waitForAnim > 0)
            {
                waitForDelay = waitForAnim;
                while (waitForDelay > 0f)
                {
                    waitForDelay -= Time.deltaTime;
                    yield return null;
                }
            }
            UIMenuManager.GetInstance().TransitionToMenu("HUDSimpleMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
            TimeController.SetSleepTimeout();
            // Only the first-run path destroys the splash camera; the other path destroys just
            // this object.
            Destroy(splashCamera.gameObject);
            Destroy(gameObject);
        }
        else
        {
            waitForAnim = UIMenuManager.GetInstance().TransitionToMenu("MainMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
            yield return new WaitForSeconds(waitForAnim);
            TimeController.SetSleepTimeout();
            Destroy(gameObject);
        }
    }
}
