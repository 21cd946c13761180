/// <summary>
/// What dealt a hit to an enemy.
/// </summary>
public enum eHurtType
{
	slash,
	doubleSwing,
	powerup,
	playerBullet,
	finalAttackObject,
	Ranged_Normal,
	Ranged_Special
}
