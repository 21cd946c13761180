/*
 * Spawns loot objects from config entries under a single "Loot" container and keeps the live Loot
 * components in elements, from which each Loot removes itself in OnDestroy.
 */
using UnityEngine;

public class LootFactory{

	private GameObject lootContainer;
	public MonoBehaviourList<Loot> elements = new MonoBehaviourList<Loot>();


	public LootFactory(Transform parentObject){

		lootContainer = new GameObject("Loot");
		lootContainer.transform.parent = parentObject;

	}

	/// <summary>
	/// _type must be a key of the config lootTypes, or the lookup throws.
	/// </summary>
	public Loot Create(string _type, float _dissapear_at, Vector2 _position){
		LootData lootData = ConfigData.Instance.data.lootTypes[_type];
		GameObject lootObj = null;
		if (lootData.prefabName != null) {
			lootObj = GameResources.Instance.CreateInstanceByName(lootData.prefabName);
		} else {
			Debug.LogError("textureName no longer supported on LOOT. Loot type '" + _type + "' texture name '" + lootData.textureName + "'");
			// After logging, the texture path still builds the object and adds a PolygonCollider2D
			// for trigger contact.
			lootObj = GameResources.Instance.InstantiateFromTexture(lootData.textureName);
			lootObj.gameObject.AddComponent<PolygonCollider2D>();
		}
		lootObj.tag = "Loot";
		lootObj.name = "Loot " + _type;
		lootObj.transform.parent = lootContainer.transform;
		lootObj.transform.localScale = new Vector3(lootData.scale, lootData.scale, lootData.scale);
		// The z coordinate comes from the loot type's cameraDistance.
		lootObj.transform.position = new Vector3(_position.x, _position.y, lootData.cameraDistance);
		Loot item = lootObj.AddComponent<Loot>();
		item.data = lootData;
		// LootData is a class, so this writes the type onto the config entry that all loot of this
		// type share.
		item.data.type = _type;
		item.factory = this;
		item.dissapearAt = _dissapear_at;
		elements.Add(item);

		// A Movement component is added only when the loot type lists movements.
		if(lootData.movements!=null){
			item.currentMovement = lootObj.AddComponent<Movement>();
			item.currentMovement.player = Match.Instance.player;
			item.currentMovement.Move(lootData.movements);
		}

		return item;
	}


}
