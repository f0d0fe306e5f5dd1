/// <summary>
/// Eight enemy animation states, from Default at 0 to Static at 7.
/// </summary>
public enum EnemyAnimationState
{
	Default,
	Spawn,
	Idle,
	Attack,
	Despawn,
	Death,
	Shoot,
	Static
}
