/*
 * Stores a DateTime as its tick count so JsonUtility can write it. The implicit conversions let
 * DateTime values pass straight in and out, and the comparison operators compare ticks.
 */
using System;

// Serialises with JsonUtility as {"ticks":N}.
[Serializable]
public struct JsonDateTime
{
	public long ticks;

	public static implicit operator DateTime(JsonDateTime jsonDateTime)
	{
		// Kind is not stored, so a round-tripped value comes back as DateTimeKind.Unspecified.
		return new DateTime(jsonDateTime.ticks);
	}

	public static implicit operator JsonDateTime(DateTime dateTime)
	{
		return new JsonDateTime { ticks = dateTime.Ticks };
	}

	public static bool operator <(JsonDateTime a, JsonDateTime b)
	{
		return a.ticks < b.ticks;
	}

	public static bool operator >(JsonDateTime a, JsonDateTime b)
	{
		return a.ticks > b.ticks;
	}

	public static bool operator <=(JsonDateTime a, JsonDateTime b)
	{
		return a.ticks <= b.ticks;
	}

	public static bool operator >=(JsonDateTime a, JsonDateTime b)
	{
		return a.ticks >= b.ticks;
	}
}
