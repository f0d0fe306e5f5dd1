/*
 * Runs scene loads as coroutines on a hidden, persistent host object and keeps IsLoading true
 * while one is under way. LoadScene first clears the menu stack with a normal transition and waits
 * for it to finish, can show an interstitial, and then loads. LoadSceneWhiteTransition fades to
 * white, clears the menus instantly, loads and then fades back. Both yield to
 * LoadLevelAsyncSimple, clear IsLoading and then call onLoaded. IsLoading is also cleared earlier
 * by the sceneLoaded callback when the expected scene arrives.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LoadingController
{
	/// <summary>
	/// An empty behaviour that exists only so static code has an object to run coroutines on.
	/// </summary>
	class LoadingRunner : MonoBehaviour
	{
	}

	static LoadingRunner runner;
	/// <summary>
	/// Name of the scene the latest LoadLevelAsyncSimple call requested; OnSceneLoaded compares
	/// against it.
	/// </summary>
	static string loadingScene = "";

	public static bool IsLoading { get; private set; }

	static LoadingController()
	{
		ListenForSceneLoads();
	}

	// Subscribes once; called again before each load, in case the engine dropped its listeners.
	static void ListenForSceneLoads()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
	}

	static LoadingRunner Runner
	{
		get
		{
			// Created on first use and kept across scene loads. If it is destroyed, Unity's null
			// check makes the getter build a new one.
			if (runner == null)
			{
				GameObject runnerObject = new GameObject("LoadingController");
				UnityEngine.Object.DontDestroyOnLoad(runnerObject);
				runner = runnerObject.AddComponent<LoadingRunner>();
			}
			return runner;
		}
	}

	// The loading flag drops as soon as the scene is in, before its objects start.
	static void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
	{
		// Only the expected scene clears the flag, so other scene loads don't end a load early.
		if (IsLoading && scene.name == loadingScene)
		{
			IsLoading = false;
		}
	}

	public static void LoadScene(string scene, UIMenuManager.TransitionType transitionType, Action onLoaded, string adPlacement = "")
	{
		// IsLoading is set before the coroutine starts, so it is already true when this call
		// returns.
		IsLoading = true;
		Runner.StartCoroutine(LoadSceneSequence(scene, transitionType, onLoaded, adPlacement));
	}

	static IEnumerator LoadSceneSequence(string scene, UIMenuManager.TransitionType transitionType, Action onLoaded, string adPlacement)
	{
		UIMenuManager menus = UIMenuManager.GetInstance();
		if (menus != null)
		{
			menus.TransitionToMenu("", transitionType, UIMenuManager.StackOptions.Clear);
			// Re-checks menus in the loop, so a menu manager destroyed mid-transition ends the
			// wait.
			while (menus != null && menus.Transitioning)
			{
				yield return null;
			}
		}

		if (!string.IsNullOrEmpty(adPlacement))
		{
			AdManager.ShowInterstitial(adPlacement);
		}

		// An empty scene skips the load, but the flag is still cleared and onLoaded still called,
		// so the call works as a menu-only transition.
		if (!string.IsNullOrEmpty(scene))
		{
			yield return LoadLevelAsyncSimple(scene);
		}

		IsLoading = false;

		if (onLoaded != null)
		{
			onLoaded();
		}
	}

	public static void LoadSceneWhiteTransition(float onDuration, float offDuration, string scene, Action onLoaded)
	{
		IsLoading = true;
		Runner.StartCoroutine(LoadSceneWhiteSequence(onDuration, offDuration, scene, onLoaded));
	}

	static IEnumerator LoadSceneWhiteSequence(float onDuration, float offDuration, string scene, Action onLoaded)
	{
		FlashToWhiteUI.BlendOn(onDuration);
		// Waits in real time, so a paused or scaled timeScale does not stretch the fade.
		yield return new WaitForSecondsRealtime(onDuration);

		UIMenuManager menus = UIMenuManager.GetInstance();
		if (menus != null)
		{
			// Done instantly while the screen is fully white, so the menu change is not seen.
			menus.TransitionToMenu("", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.BothInstant);
		}

		if (!string.IsNullOrEmpty(scene))
		{
			yield return LoadLevelAsyncSimple(scene);
		}

		IsLoading = false;
		FlashToWhiteUI.BlendOff(offDuration);

		if (onLoaded != null)
		{
			onLoaded();
		}
	}

	/// <summary>
	/// Public so other coroutines can yield to it. It sets the flag and re-hooks the callback
	/// itself before each load.
	/// </summary>
	public static IEnumerator LoadLevelAsyncSimple(string sceneName)
	{
		IsLoading = true;
		loadingScene = sceneName;
		ListenForSceneLoads();

		AsyncOperation operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
		// A null operation ends the wait at once.
		while (operation != null && !operation.isDone)
		{
			yield return null;
		}

		IsLoading = false;
	}
}
