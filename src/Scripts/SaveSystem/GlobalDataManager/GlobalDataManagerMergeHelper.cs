/// <summary>
/// Merges one keyed entry from a primary save-data set into another set, where each set keeps
/// parallel key and JSON-string value lists that are matched by index. Each Merge method finds the
/// key in both sets. If both have it, the method decodes both values, writes the chosen one into
/// mergeData's slot and returns whether primary's value was chosen. If only primary has it, the
/// method copies primary's key and raw string into mergeData and returns true. Otherwise mergeData
/// is left untouched and false is returned. Compare reads the same way but writes nothing.
/// </summary>
public static class GlobalDataManagerMergeHelper {
    public static bool MergeLastestDate(GlobalDataManagerSaveData primaryData, ref GlobalDataManagerSaveData mergeData, string key) {
        if (primaryData.keys.Contains(key) && mergeData.keys.Contains(key)) {
            // noDate is zero ticks, the smallest DateTime, so if GetDateTimeFromValue hands it
            // back for a side, that side can only tie and never win.
            System.DateTime noDate = new System.DateTime(0L);
            int primaryIndex = primaryData.keys.IndexOf(key);
            int mergeIndex = mergeData.keys.IndexOf(key);
            System.DateTime primaryDate = GlobalDataManager.GetDateTimeFromValue(primaryData.values[primaryIndex], noDate);
            System.DateTime mergeDate = GlobalDataManager.GetDateTimeFromValue(mergeData.values[mergeIndex], noDate);
            System.DateTime lastestDate = primaryDate >= mergeDate ? primaryDate : mergeDate;
            // The winner is re-encoded as a JsonDateTime, so mergeData's string may differ in
            // format from both inputs even when its date is unchanged.
            mergeData.values[mergeIndex] = GlobalDataManager.ToJson<JsonDateTime>(lastestDate);
            // Ties count as a primary win. For example, when both sides hold the same date this
            // returns true and the same date is written back.
            return primaryDate >= mergeDate;
        } else if (primaryData.keys.Contains(key)) {
            int primaryIndex = primaryData.keys.IndexOf(key);
            // Adding the key and value together keeps the two lists aligned by index. The value
            // string is copied as-is, without being parsed.
            mergeData.keys.Add(key);
            mergeData.values.Add(primaryData.values[primaryIndex]);
            return true;
        }
        // This is reached when primary lacks the key, even if mergeData holds it.
        return false;
    }

    public static bool MergeEarliestDate(GlobalDataManagerSaveData primaryData, ref GlobalDataManagerSaveData mergeData, string key) {
        if (primaryData.keys.Contains(key) && mergeData.keys.Contains(key)) {
            // The fallback here is the current unbiased UTC time, so an unreadable side acts as
            // "now" and loses unless the other side lies in the future.
            System.DateTime noDate = RJUnbiasedTime.UtcNow();
            int primaryIndex = primaryData.keys.IndexOf(key);
            int mergeIndex = mergeData.keys.IndexOf(key);
            System.DateTime primaryDate = GlobalDataManager.GetDateTimeFromValue(primaryData.values[primaryIndex], noDate);
            System.DateTime mergeDate = GlobalDataManager.GetDateTimeFromValue(mergeData.values[mergeIndex], noDate);
            System.DateTime lastestDate = primaryDate <= mergeDate ? primaryDate : mergeDate;
            mergeData.values[mergeIndex] = GlobalDataManager.ToJson<JsonDateTime>(lastestDate);
            return primaryDate <= mergeDate;
        } else if (primaryData.keys.Contains(key)) {
            int primaryIndex = primaryData.keys.IndexOf(key);
            mergeData.keys.Add(key);
            mergeData.values.Add(primaryData.values[primaryIndex]);
            return true;
        }
        return false;
    }

    /// <summary>
    /// typeCheck's value is never read. It only lets the caller fix T by passing a sample value.
    /// </summary>
    public static bool MergeMax<T>(GlobalDataManagerSaveData primaryData, ref GlobalDataManagerSaveData mergeData, string key, T typeCheck) where T : System.IComparable {
        if (primaryData.keys.Contains(key) && mergeData.keys.Contains(key)) {
            int primaryIndex = primaryData.keys.IndexOf(key);
            int mergeIndex = mergeData.keys.IndexOf(key);
            T primaryValue = GlobalDataManager.FromJson<T>(primaryData.values[primaryIndex]);
            T mergeValue = GlobalDataManager.FromJson<T>(mergeData.values[mergeIndex]);
            // CompareTo is the non-generic IComparable form, so value types are boxed. For
            // example, primary 5 and merge 3 writes 5 and returns true.
            T max = primaryValue.CompareTo(mergeValue) >= 0 ? primaryValue : mergeValue;
            mergeData.values[mergeIndex] = GlobalDataManager.ToJson<T>(max);
            return primaryValue.CompareTo(mergeValue) >= 0;
        } else if (primaryData.keys.Contains(key)) {
            int primaryIndex = primaryData.keys.IndexOf(key);
            mergeData.keys.Add(key);
            mergeData.values.Add(primaryData.values[primaryIndex]);
            return true;
        }
        return false;
    }
    public static bool MergeMin<T>(GlobalDataManagerSaveData primaryData, ref GlobalDataManagerSaveData mergeData, string key, T typeCheck) where T : System.IComparable {
        if (primaryData.keys.Contains(key) && mergeData.keys.Contains(key)) {
            int primaryIndex = primaryData.keys.IndexOf(key);
            int mergeIndex = mergeData.keys.IndexOf(key);
            T primaryValue = GlobalDataManager.FromJson<T>(primaryData.values[primaryIndex]);
            T mergeValue = GlobalDataManager.FromJson<T>(mergeData.values[mergeIndex]);
            // Despite its name, max holds the smaller value here. Ties again favour primary and
            // return true.
            T max = primaryValue.CompareTo(mergeValue) <= 0 ? primaryValue : mergeValue;
            mergeData.values[mergeIndex] = GlobalDataManager.ToJson<T>(max);
            return primaryValue.CompareTo(mergeValue) <= 0;
        } else if (primaryData.keys.Contains(key)) {
            int primaryIndex = primaryData.keys.IndexOf(key);
            mergeData.keys.Add(key);
            mergeData.values.Add(primaryData.values[primaryIndex]);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The result carries the sign of primary's CompareTo against comparedWith. A key that is
    /// present outranks one that is absent: primary only gives 1, comparedWith only gives -1, and
    /// neither gives 0.
    /// </summary>
    public static int Compare<T>(GlobalDataManagerSaveData primaryData, GlobalDataManagerSaveData comparedWith, string key, T typeCheck) where T : System.IComparable {
        if (primaryData.keys.Contains(key) && comparedWith.keys.Contains(key)) {
            int primaryIndex = primaryData.keys.IndexOf(key);
            int mergeIndex = comparedWith.keys.IndexOf(key);
            T primaryValue = GlobalDataManager.FromJson<T>(primaryData.values[primaryIndex]);
            T mergeValue = GlobalDataManager.FromJson<T>(comparedWith.values[mergeIndex]);
            return primaryValue.CompareTo(mergeValue);
        } else if (primaryData.keys.Contains(key)) {
            return 1;
        }
        if(comparedWith.keys.Contains(key)) {
            return -1;
        }
        return 0;
    }
}
