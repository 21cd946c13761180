/*
 * Spawns bullets by type key and keeps track of the live ones. Create looks up the shared
 * BulletData, instantiates its prefab under a common container, attaches a Bullet and starts its
 * movement, which destroys the bullet when it completes. If the type names an audio clip, the
 * bullet also gets its own managed audio source. Bullets remove themselves from elements in their
 * OnDestroy, so the destroy-all helpers only request destruction.
 */
using UnityEngine;

public class BulletFactory
{
    GameObject bulletsContainer;
    public MonoBehaviourList<Bullet> elements = new MonoBehaviourList<Bullet>();
	
    public BulletFactory (Transform parentObject)
	{
        bulletsContainer = new GameObject("Bullets");
        bulletsContainer.transform.parent = parentObject;
	}
    
	public Bullet Create(string _type, Vector2 _position)
	{
        BulletData data = ConfigData.Instance.data.bulletTypes[_type];
		GameObject bullet = null;
                
        if (data.prefabName != null)
        {
		    bullet = GameResources.Instance.CreateInstanceByName(data.prefabName);
        }
        else
        {  
            Debug.LogError("textureName no longer supported on BULLETS. Bullet type '" + _type + "' texture name '" + data.textureName + "'");
            bullet = GameResources.Instance.InstantiateFromTexture(data.textureName);
            bullet.gameObject.AddComponent<PolygonCollider2D>();
        }
        bullet.tag = "Bullet";
        bullet.name = "Bullet " + _type;
        bullet.transform.localScale = new Vector3(data.scale, data.scale, data.scale);
        // X and Y come from the spawn position, while Z comes from cameraDistance, which sets the
        // bullet's depth.
        bullet.transform.position = new Vector3(_position.x, _position.y, data.cameraDistance);
        bullet.transform.parent = bulletsContainer.transform;
        
        Bullet bulletScript = bullet.AddComponent<Bullet>();
        bulletScript.data = data;
        // Because data is shared by every bullet of this type, this writes the key into the
        // configuration entry itself. Bullet.IsPlayerImmune compares immunities against this
        // value.
        bulletScript.data.bulletType = _type;
        bulletScript.factory = this;
        this.elements.Add(bulletScript);

        // currentMovement already exists at this point because Bullet.Awake ran inside
        // AddComponent.
        bulletScript.currentMovement.Move(data.movements, 0f, data.keepLoopingMovement,
            () => bulletScript.DestroySelf());

        bulletScript.RotateGraphic();

        if (data.isPlayerBullet)
        {
            // Player bullets get their physics and trigger setup straight away, while enemy
            // bullets get it only if they are reflected later.
            bulletScript.SetPlayerBulletComponents();
        }

        if (data.audioName != null)
        {
            // Each bullet with a sound gets its own source, so a looping sound stops when the
            // bullet is destroyed and Bullet.OnDestroy removes that source.
            bulletScript.audioSource = AudioManager.Instance.GetManagedAudioSource();
            AudioManager.Instance.PlaySoundWithSource(bulletScript.audioSource, GameResources.Instance.GetAudioClipByName(data.audioName), 
			    1.0f, 1.0f, 0.0f, data.loopAudio, true );
        }

        return bulletScript;
    }

    public void DestroyAll()
    {
        // Destroy is deferred until the end of the frame, so the OnDestroy removals from elements
        // do not happen while this loop is running.
        foreach (Bullet item in elements)
        {
            item.DestroySelf();
        }
    }

    public void DestroyAllWithinDistance(Vector2 center, float distance)
    {
        foreach (Bullet item in elements)
        {
            // Distance is measured in 2D, so the bullet's Z depth is ignored.
            if (Vector2.Distance(item.transform.position, center) <= distance)
                item.DestroySelf();
        }
    }
}
