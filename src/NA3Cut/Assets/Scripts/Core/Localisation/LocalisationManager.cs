using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System;
using System.Text;

[Serializable]
public class StringPair
{
    public string key;
    public string value;

    public StringPair(string a,string b)
    {
        key = a;
        value = b;
    }
}

/// <summary> Singleton class (use Instance property) that handles loading, processing and handing out localised strings by using GetLocalisedString()</summary>
public class LocalisationManager : MonoBehaviour {
    
	// Convenience property to retrieve the currently processed default language string set.
	// The default set should contain every defined string in the project for completeness and testing reasons.
	private static LanguageDefault defaultLanguage = new LanguageDefault();
	public static LanguageDefault DefaultLanguage { get { return defaultLanguage; } }

	// Preceed every translated string with the language code.  E.g. "ENG_"
	public static bool debugStrings = false;

	// Variables to store full list of string and special plural rules
	static Dictionary<string /* StringIdentifier */, string /* Value */> stringMap = new Dictionary<string, string>();
	static Dictionary<string /* pluralRule */, string[] /* Strings */> pluralsMap = new Dictionary<string, string[]>();
	static Dictionary<string /* specialRule */, Dictionary<string, string>> specialMap = new Dictionary<string, Dictionary<string, string>>();

	static string currentLanguageCode = "";
	public const string defaultInsertTag = "[INSERT]";

	static string[] defaultInsertTagArray = new string[]{defaultInsertTag};
	static int maxRecursiveDepth = 3;

	public const string IDPrefix = "ID_";
	public const string specialPrefix = "SPECIAL_";
	public const string specialKeyDefault = "DEFAULT";
	public const string pluralPrefix = "PLURAL_";

	public const char openIDTag = '[';
	public const char closeIDTag = ']';
	static char[] splitCharacters = new char[]{openIDTag,closeIDTag};
	static char[] pluralDivider = new char[]{'|'};

	/// <summary>Callback delegate for changes in language </summary>
	public static System.Action<string> onLanguageChanged;

	public List<LanguageDefinition> languages = new List<LanguageDefinition>();//This has to be populated manually in the Inspector
	public TextAsset defaultLanguageAsset;
	public TextAsset globalStringsAsset;
	
	/// <summary> Get the asset corresponding to a language.  </summary>
	public static TextAsset GetLanguageAsset(string language, string languageCode) {
		TextAsset languageAsset = instance.defaultLanguageAsset;

		for(int i=0; i<instance.languages.Count; i++) {
			if(languageCode == instance.languages[i].languageCode) {//Check the set language code first
                languageAsset = instance.languages[i].languageAsset;
                break;
			} else if(language == instance.languages[i].defaultForLanguage) {//Check to see if the language if the default for this language
                languageAsset = instance.languages[i].languageAsset;
			}
		}

		return languageAsset;
	}

    public static TextAsset GetLanguageAsset(string languageCode)
    {
        for (int i = 0; i < instance.languages.Count; i++)
        {
            if (languageCode == instance.languages[i].languageAsset.name)
            {
                return instance.languages[i].languageAsset;
            }
        }

        return null;
    }


    public enum AlphabetType {
		Latin,
		Cyrilic,
		ChineseGlyphs
	};

	[Serializable]
	public class LanguageDefinition {
		public AlphabetType characterSet;
		public string languageCode;
		public string defaultForLanguage;
		public TextAsset languageAsset;
	}

	public static string GetCurrentLanguageCode() {
		return currentLanguageCode;
	}
	
	static LocalisationManager instance;

	void Awake() {
		instance = this;
        LoadStrings(globalStringsAsset);
        OnLoad();
        LoadSaveManager.onPostLoad += OnLoad;
        LoadSaveManager.onPreSave += OnSave;
    }

    const string USE_SYSTEM_LANGUAGE = "SYSTEM_LANGUAGE";

    void OnLoad()
    {
        string languageCode = USE_SYSTEM_LANGUAGE;
        if (GlobalDataManager.ContainsKey("LANGUAGE_CODE"))
        {
            languageCode = GlobalDataManager.GetString("LANGUAGE_CODE");
        }

        if (languageCode == USE_SYSTEM_LANGUAGE)
        {
            ChangeLanguage(GetLanguageAsset(PreciseLocale.GetLanguage(), PreciseLocale.GetLanguageID()));
            useSystemLangage = true;
            return;
        }

        TextAsset languageAsset = GetLanguageAsset(languageCode);
        if (languageAsset == null)
        {
            languageAsset = GetLanguageAsset(PreciseLocale.GetLanguage(), PreciseLocale.GetLanguageID());
            useSystemLangage = true;
        }

        ChangeLanguage(languageAsset);

    }


    static bool useSystemLangage = true;
    void OnSave()
    {
        if (useSystemLangage)
        {
            GlobalDataManager.SetString("LANGUAGE_CODE", USE_SYSTEM_LANGUAGE);
        } else
        {
            GlobalDataManager.SetString("LANGUAGE_CODE", currentLanguageCode);
        }
    }

    /// <summary> Access all the fields on one of the language definition files (e.g. LanguageEnlishUK) </summary>
    public static FieldInfo[] GetStringFields(Language languageDefinition) {
		return languageDefinition.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
	}

	/// <summary> Convenience method to load a string set from a JSON .txt file </summary>
	public static void ChangeLanguage(TextAsset jsonLanguage) {
        if (jsonLanguage == null)
        {
            return;
        }
		ListContainer<StringPair> decode = JsonUtility.FromJson<ListContainer<StringPair>> (jsonLanguage.text);
		
		ChangeLanguage(jsonLanguage.name, decode.list);
	}
	
	/// <summary> Convenience method to load a language definition from its defined visual strings </summary>
	public static void ChangeLanguage(Language languageDefinition) {
		FieldInfo[] languageStrings = GetStringFields(languageDefinition);
		
		List<StringPair> decode = new List<StringPair>();
		foreach(FieldInfo s in languageStrings) {
			string key = s.Name;
			string value = s.GetValue(languageDefinition).ToString();
			decode.Add(new StringPair(key, value));
		}
		
		ChangeLanguage(languageDefinition.debugString, decode);
	}



    /// <summary> Central change language method that sets the local to the one specified in language code and does any post processing </summary>
    public static void ChangeLanguage(string languageCode,List<StringPair> strings) {

        // set languagecode to system if we just changed language to system language
        useSystemLangage = PreciseLocale.GetLanguageID() == languageCode;

        currentLanguageCode = languageCode;
		LoadStrings(languageCode,strings);

		if(onLanguageChanged != null) {
			onLanguageChanged(languageCode);
		}

	}

    public static void LoadStringKeysAsStrings(TextAsset jsonStrings)
    {
        ListContainer<StringPair> decode = JsonUtility.FromJson<ListContainer<StringPair>>(jsonStrings.text);

        for (int i = 0; i < decode.list.Count; i++)
        {
            decode.list[i].value = decode.list[i].key;
        }
        LoadStrings("keys", decode.list);
    }

    /// <summary> Load a language asset and update the full string lookup list </summary>
    static void LoadStrings(TextAsset jsonStrings) {
		ListContainer<StringPair> decode = JsonUtility.FromJson<ListContainer<StringPair>> (jsonStrings.text);
		
		LoadStrings(jsonStrings.name, decode.list);
	}
	
	static void LoadStrings(string languageCode,List<StringPair> strings) {

		for(int i=0; i<strings.Count; i++) {

			string key = strings[i].key;
			string value = strings[i].value;

			if(key.StartsWith(pluralPrefix)) {
				// Plural
				string[] plurals = value.Split(pluralDivider);
				pluralsMap[key] = plurals;
			} else if(key.StartsWith(specialPrefix)) {
				// Special
				string[] values = value.Split(pluralDivider);
				Dictionary<string,string> specials = new Dictionary<string, string>();
				specialMap[key] = specials;
				for(int j=0; j<values.Length-1; j+=2) {
					specials.Add (values[j], values[j+1]);
				}
			} else {
				// Strings
				if(debugStrings) {
					value = languageCode + "_" + value;
				}
				stringMap[key] = value;
			}
		}

		// Process all plural rules (some will already be processed)
		foreach(KeyValuePair<string,string[]> pair in pluralsMap) {
			for(int i=0; i<pair.Value.Length; i++) {
				pair.Value[i] = GetLocalisedString(pair.Value[i]);
			}
		}

	}




	/// <summary> Replace a string stored in the full string map </summary>
	public static void ChangeString(string key, string newValue) {
		stringMap [key] = newValue;
	}

	/// <summary> Convenience method to process and return full localised string for key </summary>
	public static string Process(string processString, int depthLeft) {

		if(depthLeft == 0 || processString.IndexOf(openIDTag) < 0) {
			return processString;
		} 
		
		string[] splitIDs = processString.Split(splitCharacters, System.StringSplitOptions.RemoveEmptyEntries);
		
		for(int i=0; i<splitIDs.Length; ++i) {
			if(splitIDs[i].Contains(IDPrefix)) {
				
				string key = splitIDs[i];
				string replacement = GetLocalisedString(depthLeft-1, key);
				processString = processString.Replace(openIDTag + splitIDs[i] + closeIDTag, replacement);
			}
		}
		
		return processString;
	}

	/// <summary> Returns the localised string for a key </summary>
	public static string GetLocalisedString(string key)
	{
        if (string.IsNullOrEmpty(key))
        {
            return "";
        }
        return GetLocalisedString(maxRecursiveDepth, key);
	}

	public static string GetLocalisedString(int maxDepth, string key) {

		string finalString = key;

		if (stringMap.ContainsKey (key)) {
			finalString = stringMap[key];
		}

		finalString = Process(finalString, maxDepth);

		return finalString;
	}

	public static string GetLocalisedString(string mainStringId, params string[] toInsert) {
		return InsertValueString(GetLocalisedString(mainStringId), toInsert);
	}

	public static string InsertValueString(string mainString, params string[] toInsert) {
		if (toInsert.Length == 1) {
			return mainString.Replace(defaultInsertTag, toInsert[0]);
		} else {
			return InsertValueString(mainString, defaultInsertTagArray, toInsert);
		}
	}

	public static string InsertValueStringCustomTag(string mainString, string splitInsertTag, params string[] toInsert) {
		if (toInsert.Length == 1) {
			return mainString.Replace(splitInsertTag, toInsert[0]);
		} else {
			return InsertValueString(mainString, new string[]{splitInsertTag}, toInsert);
		}
	}

	public static string InsertValueString(string mainString, string[] splitInsertTag, params string[] toInsert) {
		if (toInsert.Length > 1) {
			string[] split = mainString.Split(splitInsertTag, System.StringSplitOptions.None);
			StringBuilder rebuild = new StringBuilder ("");
			for (int i = 0; i < split.Length - 1; i++) {
				rebuild.Append(split[i]);
				rebuild.Append(toInsert[Mathf.Min (i, toInsert.Length - 1)]);
			}
			rebuild.Append(split[split.Length -1]);
			return rebuild.ToString ();
		} else {
			return mainString.Replace(defaultInsertTag, "");
		}

	}

	/// <summary> Returns a substituted plurarized value to match specified "valueparam"  via insert tags </summary>
	public static string GetPluralString(int value, string pluralID,  bool includeValue = true, string format="", string separator=" ") {

		if(!pluralsMap.ContainsKey(pluralID)) {
			return value.ToStringLookup(format) + GetLocalisedString(pluralID);
		}
		string[] plurals = pluralsMap[pluralID];
		int id = 0;
		if(value == 1 && plurals.Length >= 2) {
			id = 1;
		}
        if (plurals.Length == 0)
        {
            return pluralID;
        }
		if(includeValue) {
			return InsertValueString(plurals[id], value.ToStringLookup(format) + separator);
		} else {
			return InsertValueString(plurals[id], "");
		}
    }

	/// <summary> Returns a substituted plurarized value to match specified "valueparam"  via insert tags </summary>
	public static string GetPluralString(float value, string pluralID,  bool includeValue = true, string format="", string separator=" ") {
		
		if(!pluralsMap.ContainsKey(pluralID)) {
			return value.ToString(format) + GetLocalisedString(pluralID);
		}
		string[] plurals = pluralsMap[pluralID];
		int id = 0;
		if(value == 1 && plurals.Length >= 2) {
			id = 1;
		}

		if (plurals.Length == 0)
		{
			return pluralID;
		}

		if(includeValue) {
			return InsertValueString(plurals[id], value.ToString(format) + separator);
		} else {
			return InsertValueString(plurals[id], "");
		}
	}

	/// <summary> Replaces string key with a special key (key:value mapping string).  If non defined the default value specified in [SPECIAL_..]:First|..:DEFAULT|<default_string_value>| </summary>
	public static string GetSpecialString(string key, string value) {

        if (!specialMap.ContainsKey(key))
        {
            return key;
        }

		Dictionary<string, string> map = specialMap[key];

		string normKey = value;
		while(normKey.Length > 0) {
			if(map.ContainsKey(normKey)) {
				return map[normKey];
			}
			normKey = normKey.Substring(1);
		}

		if(normKey.Length == 0 && map.ContainsKey(specialKeyDefault)) {
			// Return the default holder string
			return map[specialKeyDefault];
		}

		return value;
	}

	/// <summary> Substitute in a place string e.g. 3 -> 3.  Uses special string  SPECIAL_PLACE </summary>
	public static string GetPlaceString(int value) {
		const string specialPlace = "SPECIAL_PLACE";
		string valueString = value.ToStringLookup();
		return InsertValueString(GetSpecialString(specialPlace, valueString), valueString);
	}

    public static string GetTimerString(TimeSpan timeRemaining, int minSegments = 1, int maxSegments = 5, bool includeIcon = true)
    {
        int days = Mathf.Max(0, (int)timeRemaining.TotalDays);
        int hours = Mathf.Max(0, timeRemaining.Hours);
        int minutes = Mathf.Max(0, timeRemaining.Minutes);
        int seconds = Mathf.Max(0, timeRemaining.Seconds);


        int left = 0;
        int right = 0;
        if (days > 7)
        {
            days %= 7;
            if (left == 0)
            {
                left = 1;
            }
            right = 1;
        }
        if (days > 0)
        {
            if (left == 0)
            {
                left = 2;
            }
            right = 2;
        }
        if (hours > 0)
        {
            if (left == 0)
            {
                left = 3;
            }
            right = 3;
        }
        if (minutes > 0)
        {
            if (left == 0)
            {
                left = 4;
            }
            right = 4;
        }
        if (seconds > 0)
        {
            if (left == 0)
            {
                left = 5;
            }
            right = 5;
        }
        int size = 1 + (right - left);

        days = Mathf.Max(0, (int)timeRemaining.TotalDays);

        bool breakOut = false;
        string timer = "";
        int segmentsParsed = 0;
        if (days > 7 || minSegments >= 5)
        {
            if (size <= 1)
            {
                timer = GetPluralString(days / 7, "PLURAL_TIMER_WEEK", true, "", "");
            } else
            {
                timer = GetPluralString(days / 7, "PLURAL_TIMER_WEEK_SHORT", true, "", "");
            }
            days %= 7;
            segmentsParsed++;
        }

        if (days > 0 && segmentsParsed < maxSegments || segmentsParsed < minSegments && minSegments >= 4)
        {
            if (segmentsParsed > 0)
            {
                timer += " ";
            }

            if (size <= 1)
            {
                timer += GetPluralString(days, "PLURAL_TIMER_DAY", true, "", "");
            } else
            {
                timer += GetPluralString(days, "PLURAL_TIMER_DAY_SHORT", true, "", "");
            }
            segmentsParsed++;
        }
        else if (segmentsParsed > 0)
        {
            breakOut = true;
        }

        if (!breakOut)
        {
            if (hours > 0 && segmentsParsed < maxSegments || segmentsParsed < minSegments && minSegments >= 3)
            {
                if (segmentsParsed > 0)
                {
                    timer += " ";
                }
                if (size <= 1)
                {
                    timer += GetPluralString(hours, "PLURAL_TIMER_HOUR", true, "", "");
                } else
                {
                    timer += GetPluralString(hours, "PLURAL_TIMER_HOUR_SHORT", true, "", "");
                }
                segmentsParsed++;
            }
            else if (segmentsParsed > 0)
            {
                breakOut = true;
            }
        }

        if (!breakOut)
        {
            if (minutes > 0 && segmentsParsed < maxSegments || segmentsParsed < minSegments && minSegments >= 2)
            {
                if (segmentsParsed > 0)
                {
                    timer += " ";
                }
                if (size <= 1)
                {
                    timer += GetPluralString(minutes, "PLURAL_TIMER_MINUTE_SHORT", true, "", "");
                } else
                {
                    timer += GetPluralString(minutes, "PLURAL_TIMER_MINUTE_SHORT", true, "", "");
                }
                segmentsParsed++;
            }
            else if (segmentsParsed > 0)
            {
                breakOut = true;
            }
        }

        if (!breakOut)
        {
            if (seconds > 0 && segmentsParsed < maxSegments || segmentsParsed < minSegments && minSegments >= 1)
            {
                if (segmentsParsed > 0)
                {
                    timer += " ";
                }
                if (size <= 1)
                {
                    timer += GetPluralString(seconds, "PLURAL_TIMER_SECOND_SHORT", true, "", "");
                } else
                {
                    timer += GetPluralString(seconds, "PLURAL_TIMER_SECOND_SHORT", true, "", "");
                }
                segmentsParsed++;
            }
            else if (segmentsParsed > 0)
            {
                breakOut = true;
            }
        }

        if (includeIcon)
        {
            int symbol = 3 - ((int)timeRemaining.TotalSeconds % 4);

            return InsertValueString(GetSpecialString("SPECIAL_ICON_TIMER_QUARTER", symbol.ToStringLookup()), timer);
        } else
        {
            return timer;
        }
    }

    public static string GetTimerIcon()
    {
        int symbol = 3 - ((int)Time.unscaledTime % 4);
        return GetSpecialString("SPECIAL_ICON_TIMER_QUARTER", symbol.ToStringLookup());
    }
}


/// <summary> A pool of reusable instances. It is designed so that implementing this class is a drop in replacement for Instantiate and Destroy in C# scripts</summary>
public class ObjectPool
{
	public bool reclaimOnPoolDisable = true;

	public GameObject GameObject;
	public Transform Transform;

	public int preAllocateCount;

	// Prefab to instantiate
	public GameObject prefab;
	public GameObject Prefab { get { return prefab; } set { prefab = value; } }

	// Debugging
	bool debugUsage;
	bool unexpectedGrowth;
	int warnNumber;

	// The queue holding the objects
	Queue<PoolObject> pool = new Queue<PoolObject>(10);

	// Count of instanciated objects
	int instanciatedCount;
	public int InstanciatedCount { get { return instanciatedCount; } }
	public int Count { get { return pool.Count; } }

	// Usage tracking information
	int maxUsedAtOnce;
	bool preallocated;
	public bool autoCleanUp = false;

	Vector3 spawnPosition = new Vector3(1000f, 1000f, -1000f);

	public void StartPreAllocate()
	{
		if (Prefab != null)
			ObjectPoolManager.AddPool(this, Prefab);

		preallocated = instanciatedCount >= preAllocateCount;

		if (!preallocated && Prefab != null) {
			preallocated = true;
			ObjectPoolManager.PreAllocatePool(Prefab, preAllocateCount, false);
		}
	}

	// Preallocate a certain amount at the special spawning location and recycle them
	public void PreAllocate(GameObject prefab, int count, bool cleanUpOnLevelEnd = false)
	{
		while (instanciatedCount < count)
		{
			autoCleanUp = cleanUpOnLevelEnd;
			instanciatedCount++;
			GameObject newobj = UnityEngine.Object.Instantiate(prefab, spawnPosition, Quaternion.identity) as GameObject;
			newobj.SetActive(false);
			newobj.SetActive(true);	// Run awake for all initial level objects
			maxUsedAtOnce++;
			Recycle(newobj, false);
		}
	}

	// At the end of the level cleanup if possible
	public void CleanUpOnEndLevel() {
		if(autoCleanUp) {
			while(pool.Count>0) {
				PoolObject po = pool.Dequeue();
				if(po.gameObject != null) {
					GameObject.Destroy(po.gameObject);
				}
			}
			pool.Clear ();
			instanciatedCount = 0;
		}
	}

	// Try to recycle (re-enable) an unused object instead of instantiating
	public GameObject InstantiatePooled(Vector3 position, Quaternion rotation, Transform pooledInstances)
	{
		PoolObject po = new PoolObject(null, false);
		while(po.gameObject == null && pool != null && pool.Count > 0) {
			po = pool.Dequeue();
		}

		if(po.gameObject != null) {
			po.gameObject.transform.position = position;
			po.gameObject.transform.rotation = rotation;

			bool enable = true;

			if(po.gameObject.layer == LayerManager.disabledLayer) {
                po.gameObject.SetLayerRecursively(Prefab.layer);
            }
			if (!po.gameObject.activeSelf) {
                enable = false;
				po.gameObject.SetActive(true);
			}

			if(enable) {
				po.gameObject.SendMessage("OnEnable", SendMessageOptions.DontRequireReceiver);
			}

			if(po.callStart) {
				po.gameObject.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
			}
		} else {

			instanciatedCount++;
			if(debugUsage && DebugMajorMayhem.IsDebugBuild) {
				unexpectedGrowth = true;
				warnNumber++;
			}

			po.gameObject = UnityEngine.Object.Instantiate(Prefab, position, rotation, Transform) as GameObject;

			if(Application.isEditor && debugUsage) {
				po.gameObject.name += instanciatedCount.ToString();
			}
		}
		maxUsedAtOnce++;
		return po.gameObject;
	}

	// Recycle by moving the object to the disabled layer instead of deactivating it
	public void SpeedRecycle(GameObject obj) {
        if (obj == null)
        {
            return;
        }
        if (obj.transform.parent != Transform)
        {
            obj.transform.SetParent(Transform);
        }

        obj.SetLayerRecursively(LayerManager.disabledLayer);


        obj.SendMessage("OnDisable", SendMessageOptions.DontRequireReceiver);
		maxUsedAtOnce--;
		pool.Enqueue(new PoolObject(obj, true));
	}

	// Recycle an object, disable it and add to the pool
	public void Recycle(GameObject obj, bool callStartNextSpawn = true)
	{
        if (obj == null)
        {
            return;
        }
        if (obj.transform.parent != Transform)
        {
            obj.transform.SetParent(Transform);
        }
        obj.SetActive(false);
		maxUsedAtOnce--;
		pool.Enqueue(new PoolObject(obj, callStartNextSpawn));
	}

	// Log usage information for debugging
	public void LogUseage() {
		if(unexpectedGrowth) {
			Debug.Log ("Allocated new objects during play. " + Prefab.name + " instanciatedCount "+instanciatedCount+" warning "+warnNumber+".");
		} else if(maxUsedAtOnce < instanciatedCount * 0.5f) {
			Debug.Log ("Pool has over allocated! " + Prefab.name + " totalAllocated: " + instanciatedCount + " maxUsedAtOnce: " + maxUsedAtOnce);
		}
	}

	// Simple internal class for the pool
	private struct PoolObject
	{
		public GameObject gameObject;
		public bool callStart;

		public PoolObject(GameObject go, bool callStart)
		{
			this.gameObject = go;
			this.callStart = callStart;
		}
	}
}
