/*
 * Applies graphics quality, frame-rate cap and timestep settings from saved player preferences,
 * and lets them be changed at runtime with the changes saved back. Its flags and instance
 * reference are static, so they are shared by every copy of the component. Setup runs once, from
 * the first Awake or from a public setter called earlier. When no frame-rate check has been
 * recorded, the singleton waits for a level start and then samples frame time, lowering quality
 * and offering the settings popup if play is slow.
 */
using UnityEngine;
using System.Collections;

public class QualitySettingsManager : MonoBehaviour
{
    static bool initialised = false;
	static QualitySettingsManager instance;

	static void Initialise()
	{
		if(initialised == false)
		{
			// Level 3 is the default and stays in effect unless a saved level is applied below.
			QualitySettings.SetQualityLevel (3);
			initialised = true;

			int currentQL = QualitySettings.GetQualityLevel();

            if (PlayerPrefs.HasKey(PlayerPrefKeys.QUALITY_LEVEL))
            {
                QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(PlayerPrefKeys.QUALITY_LEVEL), true);
            }

            if (PlayerPrefs.HasKey(PlayerPrefKeys.LOW_FPS))
            {
                batterySaver = PlayerPrefs.GetInt(PlayerPrefKeys.LOW_FPS) == 1;
            }                
            if (batterySaver)
            {
                Application.targetFrameRate = 30;
			}
			else
			{
                Application.targetFrameRate = 60;
            }

            UpdatePhysicsFrequency();
        }
	}

    static void UpdatePhysicsFrequency()
    {
        // Battery saver or a quality below 2 uses 0.05 s fixed steps (20 physics steps a second)
        // and caps frame delta at 0.1 s. Otherwise it uses 0.025 s fixed steps (40 a second) and a
        // 0.05 s cap.
        if (batterySaver || QualitySettings.GetQualityLevel() < 2)
        {
            Time.maximumParticleDeltaTime = 0.1f;
            Time.maximumDeltaTime = 0.1f;
            Time.fixedDeltaTime = 0.05f;
        }
        else
        {
            Time.maximumParticleDeltaTime = 0.05f;
            Time.maximumDeltaTime = 0.05f;
            Time.fixedDeltaTime = 0.025f;
        }
    }

    public bool isSingleton = true;

    void Awake()
	{
		// Only a singleton copy becomes the coroutine host, but every copy still triggers the
		// one-time setup.
		if(isSingleton)
		{
			instance = this;
		}
		
		Initialise();
	}

    private void Start()
    {
        if (isSingleton)
        {
            if (PlayerPrefs.HasKey(PlayerPrefKeys.FRAME_RATE_CHECKED) == false)
            {
                LevelController.onLevelStart += StartFrameRateCheck;
            }
        }
    }

    static void StartFrameRateCheck()
    {
        if (instance == null)
            return;

        // Unsubscribing makes this run once per subscription, and checking stops a second
        // coroutine from starting.
        LevelController.onLevelStart -= StartFrameRateCheck;

        if (checking == false)
        {
            if (PlayerPrefs.HasKey(PlayerPrefKeys.FRAME_RATE_CHECKED) == false)
            {
                checking = true;
                instance.StartCoroutine(instance.CheckFrameRate());
            }
        }
    }

    static bool checking = false;
    static bool batterySaver = false;
    IEnumerator CheckFrameRate()
    {
        // Three 5-second samples follow a 5-second intro wait, so the check can take about 20
        // seconds.
        int checkFrameRate = 3;
        float waitForDelay = 5;
        
        // Wait for intro to pass
        while (waitForDelay > 0)
        {
            waitForDelay -= Time.deltaTime;
            yield return null;
        }

        while (checkFrameRate > 0)
        {
            checkFrameRate--;
            waitForDelay = 5;
            while (waitForDelay > 0)
            {
                waitForDelay -= Time.deltaTime;
                yield return null;
            }
            
            // A smoothed frame time above 0.04 s is under 25 fps, and above 0.1 s is under 10 fps,
            // which also drops quality to 0. If all three samples pass, nothing is recorded and
            // the check runs again in a later session.
            if (QualitySettings.GetQualityLevel() >= 3 && Time.smoothDeltaTime > 0.04)
            {
                if (Time.smoothDeltaTime > 0.1)
                {
                    QualitySettings.SetQualityLevel(0);
                    // This call saves level 0 to preferences so the drop persists.
                    SetQualityLevel(0);
                }

                checkFrameRate = 0;
                PlayerPrefs.SetInt(PlayerPrefKeys.FRAME_RATE_CHECKED, 1);

                GenericPopup.GetInstance(UIMenuManager.StackOptions.Push).ShowPopupAndTranslate("ID_LOW_FRAMERATE_DETECTED", "", null,
                    "ID_SETTINGS", ShowSettings, true);
            }
        }
    }

    static void ShowSettings()
    {
        SimplePopup.GetInstance("SettingsPopupInGame", UIMenuManager.StackOptions.Push).Show(true);
    }

    public static void SetQualityLevel(int level)
	{
		if(initialised == false)
		{
			Initialise();
		}
		
		QualitySettings.SetQualityLevel(level, true);
        PlayerPrefs.SetInt(PlayerPrefKeys.QUALITY_LEVEL, level);        
    }

    public static bool BatterySaver
    {
        get { return batterySaver; }
    }

    public static void ToggleBatterySaver()
    {
		if(initialised == false)
		{
			Initialise();
		}

        // The new state is saved as 1 or 0, and the timestep is reapplied because the physics rate
        // depends on it.
        batterySaver = !batterySaver;

        if (batterySaver)
        {
            PlayerPrefs.SetInt(PlayerPrefKeys.LOW_FPS, 1);
            Application.targetFrameRate = 30;
        }
        else
        {
            PlayerPrefs.SetInt(PlayerPrefKeys.LOW_FPS, 0);
            Application.targetFrameRate = 60;
        }

        UpdatePhysicsFrequency();
    }
}
