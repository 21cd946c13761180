/*
 * Defines the config record for a loot type and the component on each spawned loot object. A Loot
 * blinks during its last second and destroys itself at dissapearAt. A Player or Thief touching it
 * collects it once, which raises OnLootCollected and shows its points; a Thief's pickup slides the
 * loot toward the player before it is destroyed. On destroy it plays the collect sound if it was
 * collected and leaves its factory's list.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LootData{
    public string prefabName;
    public string questIconPrefab;
    public string textureName;
    public float scale;
    public int points;
    public float cameraDistance;
    /// <summary>
    /// Single-character code used in structured loot layout strings.
    /// </summary>
    public char code;
    public MovementData[] movements;
    public string type;
}

public class Loot : MonoBehaviour {

	public static Action<LootData> OnLootCollected;
    public LootData data;
	public Movement currentMovement;
	public float dissapearAt;
	public LootFactory factory;

    bool alreadyCollected;

	void Update() {
		// Zero means the loot never expires.
		if(dissapearAt != 0) {
			if(dissapearAt - Time.time < 1) {
				Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
				foreach(Renderer i in renderers) {
					// Renderers switch every two frames: on when the frame count mod 4 is 0 or 1,
					// off when it is 2 or 3.
					i.enabled = Time.frameCount % 4 < 2;
				}
			}
			if(Time.time >= dissapearAt) {
				Destroy(gameObject);
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other){
        if (alreadyCollected)
            return;
		if(other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("Thief")){
            // Set before any event fires so repeated trigger contacts are ignored.
            alreadyCollected = true;
			if(OnLootCollected != null) {
                OnLootCollected(data);
			}
            ComboTexts.Instance.CreatePointsText(gameObject.transform.position, data.points, ScoreType.Treasure);
			if(other.gameObject.CompareTag("Thief")){
				if(currentMovement!=null){
					currentMovement.Stop();
				}
				StartCoroutine(CollectingCoroutine());
			}else{
				Destroy(gameObject);
			}
		}
	}

	IEnumerator CollectingCoroutine(){
		float progress = 0;
		float duration = 0.25f;
		while(progress<1){
			// Lerps from the current position with growing progress, so the loot eases toward the
			// player's moving position; with duration 0.25 at 60 fps, progress rises about 0.067
			// per frame and the move takes about 15 frames.
			gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, Match.Instance.player.gameObject.transform.position, progress);
			progress += Time.deltaTime*(1/duration);
			yield return null;
		}
		Destroy(gameObject);
	}

	void OnDestroy() {
		if(alreadyCollected && AudioManager.HasInstance) {
			AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxLootCollect));
		}
		// Every destroy path, expiry or collection, removes the Loot from the factory's list here.
		factory.elements.Remove(this);
	}

	public static Dictionary<char,string> lootCodes;

	public static string getLootName(char _code) {
        // Built once on the first call from config; with duplicate codes the last entry wins, and
        // an unknown code makes the indexer throw.
        if (lootCodes == null)
        {
            lootCodes = new Dictionary<char, string>();
			foreach(KeyValuePair<string, LootData> i in ConfigData.Instance.data.lootTypes){
				LootData val = i.Value;
                lootCodes[val.code] = i.Key;
			}
        }
		return lootCodes[_code];
	}


}
