/// <summary>
/// Holds the settings for one bullet type, read from configuration. BulletFactory gives the same
/// instance to every bullet of that type and writes the type key into it, and Bullet reads its
/// flags when handling hits.
/// </summary>
public class BulletData
{
    public string bulletType;
    public string prefabName;
    public string textureName;
    public string audioName;
    public bool loopAudio;
    public float scale;
    public float damage;
    public bool haltsPlayerMovement = false;
    public bool rotateWithMovement = false;
    public MovementData[] movements;
    public MovementData[] onHitMovements;
    public float cameraDistance;
    public bool isPlayerBullet;
    public bool isPlayerFinalAttackObject;
    public bool keepLoopingMovement;
    public bool destroyOnHit = true;
    public bool canBeReflected = true;
}
