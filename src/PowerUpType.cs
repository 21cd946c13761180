/// <summary>
/// Names equal the power-up config keys; values run from 0 with no gaps because arrays are indexed
/// by them.
/// </summary>
public enum PowerUpType
{
	armor,
	hitAllEnemies,
	invincibility,
	slowMotion
}
