using UnityEngine;

public static class HeroAnimationHelper
{
	public static int HeroAnimationStatesCount = 53;
	public static int[] HeroAnimationStateHashValues = new int[HeroAnimationStatesCount];

	public static int HeroAnimationPropertiesCount = 29;
	public static int[] HeroAnimationPropertyHashValues = new int[HeroAnimationPropertiesCount];

	public static int WeaponAimStateCount = 6;
	public static int[] HeroWeaponAimStateHashValues = new int[WeaponAimStateCount];

	static HeroAnimationHelper()
	{
		for (int i = 0; i < HeroAnimationPropertiesCount; i++)
		{
			HeroAnimationPropertyHashValues[i] = Animator.StringToHash(((HeroAnimationProperty)i).ToString());
		}

		for (int i = 0; i < HeroAnimationStatesCount; i++)
		{
			HeroAnimationStateHashValues[i] = Animator.StringToHash(((HeroAnimationStates)i).ToString());
		}

		for (int i = 0; i < WeaponAimStateCount; i++)
		{
			HeroWeaponAimStateHashValues[i] = Animator.StringToHash(((WeaponAimState)i).ToString());
		}
	}

	public static int Hash(this HeroAnimationStates state)
	{
		return HeroAnimationStateHashValues[(int)state];
	}

	/// <summary>Reset all the triggers that Mecanim controls 
	/// Call this whenever a direct animation state change occurs. 
	/// This ensures that there cannot be leftover triggers left on by invalid user/state issues.
	///  NOTE: This can have performance implications if done in a performance critical section (Do not do this every update).</summary>
	public static void ResetTriggers(Animator animator)
	{
		for (int i = 18; i < 27; i++)
		{
			animator.ResetTrigger(Hash((HeroAnimationProperty)i));
		}
	}

    public static bool ToggleBool(this Animator animator, int id)
    {
        bool val = !animator.GetBool(id);
        animator.SetBool(id, val);
        return val;
    }

	public static int Hash(this HeroAnimationProperty property)
	{
		return HeroAnimationPropertyHashValues[(int)property];
	}

	#region Hero Animation Layers
	public static int Int(this HeroAnimationLayers layer)
	{
		return (int)layer;
	}
	#endregion

	#region Weapon Animation Aim Layer
	public static int Int(this WeaponAimState aimState)
	{
		return (int)aimState;
	}

	public static int Hash(this WeaponAimState aimState)
	{
		return HeroWeaponAimStateHashValues[(int)aimState];
	}

	public static int Int(this HeroWeaponAnimationType layer)
	{
		return (int)layer;
	}
	#endregion
}
