/// <summary>
/// Enemy animation layer ids: BaseLayer is 0, ShootingLayer is 1.
/// </summary>
public enum EnemyAnimationLayer
{
	BaseLayer,
	ShootingLayer
}
