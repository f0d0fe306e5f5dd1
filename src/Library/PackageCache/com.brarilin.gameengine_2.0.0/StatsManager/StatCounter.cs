/*
 * Provides named float counters held in a static map, created on first lookup by id, so every
 * caller asking for the same id shares one instance and its listeners. Each counter stores an
 * obscured raw float, and its float, int and bool views are derived from that value, with the
 * Infinity flag overriding all three. Setters, Add, Increment and Decrement go through ChangeValue
 * and fire onChanged then onChanged2. ResetValue fires only onReset, and LoadValue fires only
 * onLoad, so listeners can tell a gameplay change from a reset or a load.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class StatCounter {
    private static Dictionary<string, StatCounter> statCounterMap = new Dictionary<string, StatCounter>();
    
    public string StatIdName { get; private set; }
    /// <summary>
    /// Copies the keys into a new list, so callers can change the result without affecting the map.
    /// </summary>
    public static List<string> StatCounterIds {
        get {
            List<string> result = new List<string>();
            result.AddRange( statCounterMap.Keys );
            return result;
        }
    }
    
    public static StatCounter GetStatCounter ( StatID id ) {
        return GetStatCounter( StatIdHelper.Name( id ) );
    }

    public static StatCounter GetStatCounter ( string id ) {
        // An empty id gets a new counter that is never stored, so every such call returns a
        // separate instance and writes to it are not kept.
        if( id == "" ) {
            return new StatCounter();
        }
        if( statCounterMap.ContainsKey( id ) ) {
            return statCounterMap[ id ];
        }
        StatCounter newCounter = new StatCounter();
        newCounter.StatIdName = id;
        statCounterMap.Add( id, newCounter );

        return newCounter;
    }

    public static void ClearAllStatData() {
        // Resetting goes through ResetValue, so each counter's onReset listeners fire; ids never
        // looked up have no counter and are untouched.
        foreach ( StatCounter statCounter in statCounterMap.Values ) {
            statCounter.ResetValue();
        }
    }

    public static void Load( StatCounter loadCounter ) {
        if( loadCounter == null ) {
            Debug.LogWarning( "Cannot load null stat counter." );
            return;
        }
        if( loadCounter.StatIdName == "" ) {
            Debug.LogWarning( "Cannot load stat counter with empty ID string." );
            return;
        }

        // The loaded values are copied into the existing shared counter instead of replacing it,
        // so listeners already attached stay in place. Infinity is set first, so the old value
        // LoadValue reports already uses the new flag, and an infinite loaded counter passes
        // positive infinity as the raw value.
        StatCounter oldCounter = GetStatCounter( loadCounter.StatIdName );
        oldCounter.Infinity = loadCounter.Infinity;
        oldCounter.LoadValue( loadCounter.FloatValue );
    }

    public Action<StatCounter, float, float> onChanged;
    public Action<StatCounter, float, float> onChanged2;
    public Action<StatCounter, float, float> onReset;
    public Action<StatCounter, float, float> onLoad;
    public ObscuredFloat RawValue { get; private set; }
    public ObscuredBool Infinity { get; set; }

    public StatCounter () {
        this.StatIdName = "";
        this.RawValue = 0f;
        this.Infinity = false;
    }

    /// <summary>
    /// The value is stored before the handlers run, so they read the new value. No equality check
    /// is made, so writing the same value still fires both handlers.
    /// </summary>
    private void ChangeValue ( float newValue ) {
        float oldValue = RawValue;
        RawValue = newValue;
        if( onChanged != null) {
            onChanged( this, oldValue, newValue );
        }
        if( onChanged2 != null ) {
            onChanged2( this, oldValue, newValue );
        }
    }

    public float FloatValue {
        get {
            return GetFloatValue( RawValue );
        }
        set {
            ChangeValue( value );
        }
    }

    /// <summary>
    /// The getter floors the value, so 2.7 gives 2 and -0.5 gives -1. The setter's int converts
    /// implicitly to float.
    /// </summary>
    public int IntValue {
        get {
            return GetIntValue( RawValue );
        }
        set {
            ChangeValue( value );
        }
    }

    public bool BoolValue {
        get {
            return GetBoolValue( RawValue );
        }
        set {
            // Setting true when the value already reads true, including when Infinity is set,
            // returns early and fires nothing. Setting false always writes 0 but leaves Infinity
            // alone, so BoolValue can still read true afterwards.
            if( value && BoolValue ) {
                return;
            }

            if( value ) {
                ChangeValue( 1f );
            } else {
                ChangeValue( 0f );
            }

        }
    }

    public float GetFloatValue ( float value ) {
        if( (bool)Infinity ) {
            return float.PositiveInfinity;
        }

        return value;
    }

    public int GetIntValue ( float value ) {
        if( (bool)Infinity ) {
            return int.MaxValue;
        }

        return Mathf.FloorToInt( value );
    }

    public bool GetBoolValue ( float value ) {
        if( (bool)Infinity ) {
            return true;
        }

        // Any nonzero raw value counts as true, including negatives; for example, -3 reads as
        // true.
        return Mathf.Abs( value ) >= float.Epsilon;
    }

    public void Increment () {
        ChangeValue( RawValue + 1 );
    }

    public void Decrement () {
        ChangeValue( RawValue - 1 );
    }

    public void Add ( float addition ) {
        ChangeValue( RawValue + addition );
    }

    public void Add ( int addition ) {
        ChangeValue( RawValue + addition );
    }

    /// <summary>
    /// This bypasses ChangeValue, so onChanged listeners do not see resets, and the Infinity flag
    /// is kept.
    /// </summary>
    public void ResetValue () {
        float oldValue = RawValue;
        RawValue = 0;

        if( onReset != null ) {
            onReset( this, oldValue, RawValue );
        }
    }

    public void LoadValue ( float newValue ) {
        // The old value passed to onLoad is the derived FloatValue (positive infinity when
        // flagged), while the new value is the raw argument.
        var oldValue = FloatValue;
        RawValue = newValue;

        if( onLoad != null ) {
            onLoad( this, oldValue, newValue );
        }
    }

    public void LoadValue ( float newValue, bool infinity ) {
        // The old value is captured before Infinity is assigned, so it reflects the previous flag.
        var oldValue = FloatValue;
        RawValue = newValue;
        Infinity = infinity;

        if( onLoad != null ) {
            onLoad( this, oldValue, newValue );
        }
    }
}
