/// <summary>
/// One step of a Movement. type fixedDirection goes along angle (degrees, 0 = +x) plus the angle
/// given to Move; towardsPlayer heads for where the player is when the step starts;
/// randomPosition heads for a random point of the arena and ends there; any other type stands
/// still. A step ends after seconds, or never when seconds is 0 (randomPosition still ends on
/// arrival). A step with a bullet fires that bullet type as it starts.
/// </summary>
public class MovementData {
	public string type;
	public float angle;
	public float speed;
	public float seconds;
	public bool canLeaveArena;
	public bool weapon;
	public bool invincible;
	public string bullet;
}
