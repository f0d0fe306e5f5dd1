/*
 * Extension methods that return the integer values of armour piece and wig ids.
 */
using UnityEngine;

public static class HeroArmourHelper
{
	public static int Int(this ArmourPieceId armourPieceId)
	{
		return (int)armourPieceId;
	}

	public static int Int(this WigId wigId)
	{
		return (int)wigId;
	}
}
