/*
 * Singleton registry that maps enum resource names to prefabs and audio clips assigned in
 * inspector arrays, and instantiates them on request. PreLoad must run before lookups: it rebuilds
 * the prefab and clip dictionaries, builds the name-to-enum map used by CreateInstanceByName, logs
 * every enum value with no asset, and instantiates and destroys each enemy, loot, powerup and fx
 * prefab once, yielding after about every 0.1 s of real time. Update forces a garbage collection
 * when more than maxCollectFrames frames have passed since the last one. Sprite-only objects are
 * delegated to GameResourcesTextures on the same object.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameResources : SingletonBehaviour<GameResources> 
{

	[Serializable]
	public struct PrefabData
	{
		public GameResourceName resource;
		public GameObject prefab;
	}
	
	[Serializable]
	public class AudioData
	{
		public GameResourceAudioName resource;
		public AudioClip clip;
	}

	
	public void GarbageCollect(){
		System.GC.Collect();

		lastCollectedFrame = Time.frameCount;
	}
	
	public void Update(){
		// The interval counts frames, not seconds: after a collection at frame 100 the next forced
		// one happens at frame 1901; any direct GarbageCollect call also restarts the count.
		if (Time.frameCount > lastCollectedFrame + maxCollectFrames){
			GarbageCollect();
		}
	}
	
	
	private void AddDataToPrefabs(PrefabData[] data){
		foreach(PrefabData pd in data){
			// When the same resource appears in more than one array, the first entry in PreLoad's
			// order wins and later ones are logged and skipped.
			if (prefabs.ContainsKey(pd.resource)){
				Debug.LogError("Prefabs already contains data for resource: " + pd.resource);
				continue;
			}
			prefabs.Add(pd.resource, pd.prefab);
		}
	}
	
	public IEnumerator PreLoad()
	{
		// Clearing both dictionaries lets PreLoad run again without duplicate-key errors.
		prefabs.Clear ();
		// add none:none pair to avoid errors of this double resource used in editor
		prefabs[GameResourceName.none] = null;
		AddDataToPrefabs(bears);
		AddDataToPrefabs(menuBears);
		AddDataToPrefabs(trails);
		AddDataToPrefabs(menuTrails);
		AddDataToPrefabs(enemies);
		AddDataToPrefabs(loot);
		AddDataToPrefabs(powerup);
		AddDataToPrefabs(fx);	
		AddDataToPrefabs(popups);
		AddDataToPrefabs(questIcons);
		AddDataToPrefabs(stageIcons);
		AddDataToPrefabs(swords);
		AddDataToPrefabs(menuSwords);
		AddDataToPrefabs(other);


		audioClips.Clear ();
		// add none:none pair to avoid errors of this double resource used in editor
		audioClips[GameResourceAudioName.none] = null;
		foreach(AudioData data in clipsData)
		{
			// Unlike prefabs, Add throws on a repeated resource, none included, because none is
			// already present.
			audioClips.Add(data.resource,data.clip);
		}

		foreach (GameResourceAudioName gameResAudio in Enum.GetValues(typeof(GameResourceAudioName))) {
			if (gameResAudio == GameResourceAudioName.none) continue;
			// The string map is keyed by the enum member's name and leaves out none.
			audioClipStrings [gameResAudio.ToString ()] = gameResAudio;

			if (!audioClips.ContainsKey (gameResAudio)) {
				Debug.LogError ("audioClip missing for " + gameResAudio);
			}
		}

		foreach (GameResourceName gameRes in Enum.GetValues(typeof(GameResourceName))) {
			if (gameRes == GameResourceName.none) continue;
			prefabStrings [gameRes.ToString ()] = gameRes;
			
			if (!prefabs.ContainsKey (gameRes)) {
				Debug.LogError ("prefab missing for " + gameRes);
			}
		}

		// pre-instantiate all enemies, powerups and loot, because the instantiation for the first time is long - 
		// for example, for enemySpittingWorm takes 70ms vs 5ms afterwards. Precache them to avoid lag spikes. 
		// Same applies to FX - for example, worm emanate lag, sword kill lag, etc.
		List<GameResourceName> preLoadList = new List<GameResourceName>();
		// Only these four arrays are warmed up; bears, trails, swords, popups and icons are not
		// instantiated ahead of time.
		foreach (PrefabData pd in enemies){
			preLoadList.Add(pd.resource);
		}
		foreach (PrefabData pd in loot){
			preLoadList.Add(pd.resource);
		}
		foreach (PrefabData pd in powerup){
			preLoadList.Add(pd.resource);
		}
		foreach (PrefabData pd in fx){
			preLoadList.Add(pd.resource);
		}
		
		// Instantiation is split across frames: after each instance the elapsed real time is
		// checked, and once it exceeds 0.1 s the coroutine yields and restarts the timer. With 30
		// instances of 5 ms each, it yields after roughly every 20.
		yield return null;
		float latestYieldReturn = Time.realtimeSinceStartup;

		foreach (GameResourceName gameRes in preLoadList)
		{
			GameObject go = CreateInstance (gameRes);
			// Destroy is deferred to the end of the frame, so each warm-up instance lives only
			// briefly, parented under the GameManager.
			go.transform.SetParent(GameManager.Instance.transform);
			GameObject.Destroy (go);
			if (Time.realtimeSinceStartup - latestYieldReturn > 0.1f) {
				latestYieldReturn = Time.realtimeSinceStartup;
				yield return null;
                
            }
		}
	}
	
	
	private GameObject CreateInstanceFromFilename(string filename){
		// The filename is a path relative to a Resources folder; when nothing loads, the
		// MissingAsset prefab is instantiated instead.
		var go = Resources.Load(filename) as GameObject;
		if (go == null) {
			Debug.LogError("CreateInstanceFromFilename: missing filename or something's wrong with it: " + filename);
			var missingGo = Resources.Load("Prefabs/MissingAsset") as GameObject;
			return Instantiate(missingGo);
		}
		return Instantiate(go);
	}
	
	
	public GameObject CreateInstance(GameResourceName name)
	{
		// Returns null, after logging, when the name has no entry or maps to a null prefab.
		if(!prefabs.ContainsKey(name))
		{
			Debug.LogError("missing game resource prefab: " + name);
			return null;
		}
		
		var go = prefabs[name];
		
		if (go == null) {
			// nulls are by design for things like bear experience0(which is just a marker for no experience bear)
            
			Debug.LogError("null game resource for prefab: " + name);
			return null;
		}
		
		return Instantiate(go);
	}
	
	public GameObject CreateInstance(GameResourceName name, Vector3 pos)
	{
		GameObject go = GameResources.Instance.CreateInstance(name);
		go.transform.position = pos;
		return go;
	}
	
	
	public GameObject CreateInstanceByEnumName(string enumName){
		// An unknown name becomes none, which maps to the null entry, so the call logs "null game
		// resource" and returns null.
		GameResourceName type = GetGameResourceEnumByName (enumName);
		return GameResources.Instance.CreateInstance (type);
	}
	
	public GameObject CreateInstanceByName(string name)
	{
		// A name outside the enum is treated as a full Resources path.
		if(!prefabStrings.ContainsKey(name))
		{
			Debug.LogError("CreateInstanceByName: missing game resource prefab: " + name + ". Trying to instantiate without preprocessing (requires full path, case sensitive)");
			return CreateInstanceFromFilename(name);
		}
		
		return GameResources.Instance.CreateInstance(prefabStrings[name]);
	}
	
	/// <summary>
	/// Only returns true after PreLoad has filled prefabStrings.
	/// </summary>
	public bool HasPrefab(string name){
		return prefabStrings.ContainsKey(name);
	}
	
	public GameObject InstantiateFromTexture(string _type)
	{
		GameObject go = new GameObject();
		textures.ChangeSprite( go, _type);
		return go;
	}

	[SerializeField] private PrefabData[] bears;
	[SerializeField] private PrefabData[] menuBears;
	[SerializeField] private PrefabData[] trails;
	[SerializeField] private PrefabData[] menuTrails;
	[SerializeField] private PrefabData[] enemies;
	[SerializeField] private PrefabData[] loot;
	[SerializeField] private PrefabData[] powerup;
	[SerializeField] private PrefabData[] fx;
	[SerializeField] private PrefabData[] popups;
	[SerializeField] private PrefabData[] questIcons;
	[SerializeField] private PrefabData[] stageIcons;
	[SerializeField] private PrefabData[] other;
	[SerializeField] private PrefabData[] swords;
	[SerializeField] private PrefabData[] menuSwords;
	
	[SerializeField] private AudioData[] clipsData;
	
	private Dictionary<GameResourceName,GameObject> prefabs = new Dictionary<GameResourceName, GameObject>();
	private Dictionary<string,GameResourceName> prefabStrings = new Dictionary<string,GameResourceName>();

	private Dictionary<GameResourceAudioName,AudioClip> audioClips = new Dictionary<GameResourceAudioName, AudioClip>();
	private Dictionary<string,GameResourceAudioName> audioClipStrings = new Dictionary<string, GameResourceAudioName>();
	private int lastCollectedFrame = 0;
	/// <summary>
	/// Because the limit is counted in frames, the real interval depends on the frame rate.
	/// </summary>
	private const int maxCollectFrames = 1800; // 30 sec

	private GameResourcesTextures textures;

	public GameResourceName GetGameResourceEnumByName(string name) {
		// Linear scan over all enum values; an unknown name gives none.
		foreach (GameResourceName gameResourceName in System.Enum.GetValues(typeof(GameResourceName))) {
			if (gameResourceName.ToString() == name) return gameResourceName;
		}
		return GameResourceName.none;
	}
	
	public AudioClip GetAudioClip(GameResourceAudioName gameResourceAudioName)
	{
		// Throws instead of returning null, so none, whose entry is null, always throws.
		if (audioClips.ContainsKey (gameResourceAudioName) && audioClips [gameResourceAudioName] != null)
			return audioClips [gameResourceAudioName];
		
		throw new Exception("cant find audioClip for  " + gameResourceAudioName);
	}

	public AudioClip GetAudioClipByName(string name){
		// An unknown name returns null, but a known name with no clip throws through GetAudioClip.
		foreach (GameResourceAudioName gameResourceAudioName in System.Enum.GetValues(typeof(GameResourceAudioName))) {
			if (gameResourceAudioName.ToString() == name) {
				return this.GetAudioClip(gameResourceAudioName);
			}
		}
		return null;
	}

	void OnEnable()
	{
		// The object survives scene loads, and textures is captured here, which
		// InstantiateFromTexture depends on.
		DontDestroyOnLoad(gameObject);
		textures = GetComponent<GameResourcesTextures>();
	}
}
