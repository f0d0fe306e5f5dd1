/*
 * Puts the SDK's static calls behind one scene object. Instance finds or creates that object,
 * Awake keeps only the first copy and starts initialisation, and the public methods pass login,
 * agreement, terms and analytics straight through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenteBex;

namespace Syvovio.GDT
{
	// The game's entry to the publisher SDK (VeldeDex): start-up, sign-in, agreement and analytics.
	public class GDTYodo1SDK : MonoBehaviour
	{
		static GDTYodo1SDK instance;

		[SerializeField] string appKey = "";
		[SerializeField] bool deviceLogin = false;

		/// <summary>
		/// With no copy in the scene, a new persistent object is made; AddComponent runs its Awake,
		/// which sets instance and starts initialisation.
		/// </summary>
		public static GDTYodo1SDK Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<GDTYodo1SDK>();
				}
				if (instance == null)
				{
					GameObject sdkObject = new GameObject("GDTYodo1SDK");
					DontDestroyOnLoad(sdkObject);
					instance = sdkObject.AddComponent<GDTYodo1SDK>();
				}
				return instance;
			}
		}

		void Awake()
		{
			if (instance != null && instance != this)
			{
				Destroy(gameObject);
				return;
			}
			instance = this;
			// DontDestroyOnLoad works only on root objects, so a parented copy stays tied to its
			// scene.
			if (transform.parent == null)
			{
				DontDestroyOnLoad(gameObject);
			}
			VeldeDex.InitSDK(appKey, deviceLogin, OnInitialised);
		}

		void OnInitialised()
		{
			Debug.Log("GDTYodo1SDK: SDK initialised");
		}

		public void Login(Action<bool> callback)
		{
			// The callback gets only whether play is allowed; the refusal reason and message are
			// logged.
			VeldeDex.Account.Login((allowInGame, reason, message) =>
			{
				if (!allowInGame)
				{
					Debug.LogWarning("GDTYodo1SDK: login refused: " + reason + " " + message);
				}
				if (callback != null)
				{
					callback(allowInGame);
				}
			});
		}

		public bool CheckAgreement
		{
			get { return VeldeDex.CheckAgreement; }
			set { VeldeDex.CheckAgreement = value; }
		}

		public void OpenTerms()
		{
			VeldeDex.OpenTerms();
		}

		public void OpenPolicy()
		{
			VeldeDex.OpenPolicy();
		}

		public void Analyze(string eventId)
		{
			VeldeDex.Analytics.Event(eventId);
		}

		/// <summary>
		/// A null or empty key sends the plain event instead of a one-entry parameter dictionary.
		/// </summary>
		public void Analyze(string eventId, string key, string value)
		{
			if (string.IsNullOrEmpty(key))
			{
				VeldeDex.Analytics.Event(eventId);
				return;
			}
			VeldeDex.Analytics.Event(eventId, new Dictionary<string, string> { { key, value } });
		}

		public void AnalyzeForAD(string adName)
		{
			VeldeDex.Analytics.Event(adName);
		}
	}
}
