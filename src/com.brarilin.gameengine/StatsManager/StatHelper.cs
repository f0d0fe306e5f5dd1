/// <summary>
/// Shortcuts for changing shared stat counters by StatID or string id, each returning early for a
/// zero StatID or an empty string. Every change goes through ChangeValue, so onChanged listeners
/// fire. AddStatValue reads FloatValue first, so on an infinite counter positive infinity becomes
/// the stored raw value.
/// </summary>
public static class StatHelper {

    public static void IncrementStat ( StatID id ) {
        if( id == 0 ) {
            return;
        }
        StatCounter.GetStatCounter( id ).Increment();
    }

    public static void IncrementStat ( string id ) {
        if( id == "" ) {
            return;
        }
        StatCounter.GetStatCounter( id ).Increment();
    }

    public static void AddStatValue ( StatID id, float value ) {
        if( id == 0 ) {
            return;
        }
        StatCounter.GetStatCounter( id ).FloatValue += value;
    }

    public static void AddStatValue ( string id, float value ) {
        if( id == "" ) {
            return;
        }
        StatCounter.GetStatCounter( id ).FloatValue += value;
    }

    public static void SetStatValue ( StatID id, float value ) {
        if( id == 0 ) {
            return;
        }
        StatCounter.GetStatCounter( id ).FloatValue = value;
    }

    public static void SetStatValue ( string id, float value ) {
        if( id == "" ) {
            return;
        }
        StatCounter.GetStatCounter( id ).FloatValue = value;
    }
}
