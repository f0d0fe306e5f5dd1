/*
 * Caches StatID names keyed by the enum's integer value. The static constructor fills the cache
 * from every defined value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class StatIdHelper
{
    static Dictionary<int, string> idToStringMap;

    static StatIdHelper()
    {
        idToStringMap = new Dictionary<int, string>();        
        var values = Enum.GetValues(typeof(StatID));
        foreach (StatID value in values)
        {
            idToStringMap.Add((int)value, value.ToString());
        }
    }

    public static string Name(this StatID id)
    {
        var idInt = (int) id;

        // An integer with no defined name gets its numeric text from ToString, and that text is
        // cached the first time it is asked for.
        if (!idToStringMap.ContainsKey(idInt))
        {
            // Just add on the fly and return
            var idString = id.ToString();
            idToStringMap.Add(idInt, idString);
            return idString;
        }

        return idToStringMap[idInt];
    }
}
