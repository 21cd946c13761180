/// <summary>
/// Config values for one power-up type, read by the factory and the power-up code.
/// </summary>
public class PowerUpData {
	public string prefabName;
	public string questIconPrefab;
	public float scale;
	public float cameraDistance;
	public float secondsBeforeDissapearing;
	public float secondsItLasts;
	public string type;
	public int value;
	public MovementData[] movements;
}
