// Stand-in for Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): values kept XOR-ed with a random per-instance key.
using System;
using System.Globalization;
using System.Text;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    static class ObscuredKey
    {
        public static int NewInt() => Random.Shared.Next(1, int.MaxValue);
        public static long NewLong() => Random.Shared.NextInt64(1, long.MaxValue);
    }

    // Key and hidden value are public plain fields so Instantiate copies and JSON round trips keep the value.
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
    {
        public int currentCryptoKey, hiddenValue;

        public ObscuredInt(int value) { currentCryptoKey = ObscuredKey.NewInt(); hiddenValue = value ^ currentCryptoKey; }
        /// <summary>
        /// Reading here is a bare XOR. The Anti-Cheat Toolkit's ObscuredInt also keeps a plain fake
        /// copy, which its ObscuredCheatingDetector compares on read to report tampering; this stub
        /// has no such copy or check.
        /// </summary>
        int Value => hiddenValue ^ currentCryptoKey;

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.Value;
        public static ObscuredInt operator ++(ObscuredInt a) => new ObscuredInt(a.Value + 1);
        public static ObscuredInt operator --(ObscuredInt a) => new ObscuredInt(a.Value - 1);

        public bool Equals(ObscuredInt other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredInt o ? Equals(o) : obj is int i && Value == i;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public string ToString(string format) => Value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
    {
        public int currentCryptoKey, hiddenValue;

        public ObscuredFloat(float value) { currentCryptoKey = ObscuredKey.NewInt(); hiddenValue = BitConverter.SingleToInt32Bits(value) ^ currentCryptoKey; }
        float Value => BitConverter.Int32BitsToSingle(hiddenValue ^ currentCryptoKey);

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value.Value;

        public bool Equals(ObscuredFloat other) => Value.Equals(other.Value);
        public override bool Equals(object obj) => obj is ObscuredFloat o ? Equals(o) : obj is float f && Value.Equals(f);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public string ToString(string format) => Value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>, IFormattable
    {
        public long currentCryptoKey, hiddenValue;

        public ObscuredLong(long value) { currentCryptoKey = ObscuredKey.NewLong(); hiddenValue = value ^ currentCryptoKey; }
        long Value => hiddenValue ^ currentCryptoKey;

        public static implicit operator ObscuredLong(long value) => new ObscuredLong(value);
        public static implicit operator long(ObscuredLong value) => value.Value;

        public bool Equals(ObscuredLong other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredLong o ? Equals(o) : obj is long l && Value == l;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public string ToString(string format) => Value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        public int currentCryptoKey, hiddenValue;

        public ObscuredBool(bool value) { currentCryptoKey = ObscuredKey.NewInt(); hiddenValue = (value ? 1 : 0) ^ currentCryptoKey; }
        bool Value => (hiddenValue ^ currentCryptoKey) != 0;

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value.Value;

        public bool Equals(ObscuredBool other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredBool o ? Equals(o) : obj is bool b && Value == b;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        public int currentCryptoKey;
        public byte[] hiddenValue;

        public ObscuredString() : this("") { }
        public ObscuredString(string value)
        {
            currentCryptoKey = ObscuredKey.NewInt();
            hiddenValue = Crypt(Encoding.UTF8.GetBytes(value ?? ""), currentCryptoKey);
        }

        static byte[] Crypt(byte[] data, int key)
        {
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++) result[i] = (byte)(data[i] ^ (key >> (8 * (i & 3))) ^ i);
            return result;
        }

        string Value => hiddenValue == null ? "" : Encoding.UTF8.GetString(Crypt(hiddenValue, currentCryptoKey));

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?.Value;

        public static bool operator ==(ObscuredString a, ObscuredString b) => (string)a == (string)b;
        public static bool operator !=(ObscuredString a, ObscuredString b) => !(a == b);
        public static bool operator ==(ObscuredString a, string b) => (string)a == b;
        public static bool operator !=(ObscuredString a, string b) => !(a == b);
        public static bool operator ==(string a, ObscuredString b) => a == (string)b;
        public static bool operator !=(string a, ObscuredString b) => !(a == b);

        public bool Equals(ObscuredString other) => other is not null && Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredString o ? Equals(o) : obj is string s && Value == s;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value;
    }
}
