/*
 * Config-driven enemy hordes: a HordeType maps gate names to HordeGate spawn scripts and may also
 * hold sets. ValidateConfigData checks every horde in ConfigData at boot and logs each failing
 * type without stopping. HordeGate.Init starts a Match coroutine that walks the enemies steps in
 * order, spawning amount enemies per step at the named gate with a fixed delay between them, where
 * "wait" steps only use up time. HordePowerUp waits afterSeconds and then spawns one random
 * power-up away from the player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HordeGateEnemies {
	public string type;
	public int amount;
	public float secondsBetweenEnemies;
	
	internal static void ValidateData(HordeGateEnemies gateEnemies)
	{
		if (gateEnemies.type == null) {
			throw new Exception ("undefined type");
		}
		// A wait step skips the enemy-type lookup but still needs a positive amount and delay.
		if (gateEnemies.type!=HordeGate.WaitCommand && !ConfigData.Instance.data.enemyTypes.ContainsKey (gateEnemies.type)) {
			throw new Exception ("undefined enemy type '" + gateEnemies.type + "'");
		}
		if (gateEnemies.amount <= 0) {
			throw new Exception ("amount <=0 ");
		}
		if (gateEnemies.secondsBetweenEnemies <= 0) {
			throw new Exception ("secondsBetweenEnemies <=0 ");
		}
	}
}

public class HordeGate {
	
	public static readonly string WaitCommand = "wait";
	
	/// <summary>
	/// Becomes false once the step index passes the last step.
	/// </summary>
	public bool IsActive{ get{ 
			return currentEnemyArrayIndex < enemies.Length;
		} }	
	
	public HordeGateEnemies[] enemies;
	
	private string name;
	
	internal static void ValidateData(HordeGate gate)
	{
		if (gate.enemies == null) {
			throw new Exception ("missing enemies");
		}
		if (gate.enemies.Length == 0) {
			throw new Exception ("enemies length is 0");
		}
		for(int i=0;i<gate.enemies.Length;i++){
			try {
				HordeGateEnemies.ValidateData(gate.enemies[i]);
			} catch (Exception e) {
				// The nested exception's full text is wrapped with the step index, so the logged
				// error names both the type and the step.
				throw new Exception ("enemies step " + i + ": " + e.ToString ());
			}
		}
	}
	
	
	private int currentEnemyArrayIndex;
	private int numEnemiesLeftForThisIndex;
	private float nextEnemyTime;

	
	public void Init(string _name){
		currentEnemyArrayIndex = 0;
		nextEnemyTime = 0f;
		// Reads enemies[0], so Init needs a non-empty array, which validation enforces.
		numEnemiesLeftForThisIndex = enemies[0].amount;
		name = _name;
		
		Match.Instance.StartCoroutine(SpawnEnemies());
	}
	
	private IEnumerator SpawnEnemies(){
		// Spawning also stops as soon as the player has lost a life, including while waiting for
		// the next spawn time.
		while (IsActive && !Match.Instance.player.IsLiveLost) {			
			while (Time.time < nextEnemyTime){
				if (Match.Instance.player.IsLiveLost) {
					yield break;
				}
				yield return null;
			}
			// Trace with steps [{a,2,1s},{wait,1,3s}] started at t: a spawns at t and t+1; at t+2
			// the index moves to the wait step, nothing spawns and the next time is t+5; at t+5
			// the index passes the end and the coroutine ends.
			if(numEnemiesLeftForThisIndex <= 0){
				currentEnemyArrayIndex++;
				if (currentEnemyArrayIndex >= enemies.Length){
					yield break;
				}
				numEnemiesLeftForThisIndex = enemies[currentEnemyArrayIndex].amount;
			}
			HordeGateEnemies gateEnemies = enemies[currentEnemyArrayIndex];
			if (gateEnemies.type != WaitCommand) {
				Match.Instance.enemyFactory.CreateAtGate (name, gateEnemies.type);
			}
			nextEnemyTime = Time.time + gateEnemies.secondsBetweenEnemies;
			numEnemiesLeftForThisIndex--;
		}
	}
}



public class HordePowerUp
{
	public float afterSeconds;
	public string[] possiblePowerUps;
	public PositionMinMax powerUpLimits;	// If null, takes default from arena
	
	private float startTime;
	
	internal static void ValidateData(HordePowerUp hordePowerUp)
	{
		if (hordePowerUp.possiblePowerUps == null) {
			throw new Exception ("missing possiblePowerUps");
		}
		if (hordePowerUp.possiblePowerUps.Length == 0) {
			throw new Exception ("possiblePowerUps length is 0");
		}
		foreach (string s in hordePowerUp.possiblePowerUps) {
			if (!Translator.Instance.HasDictionaryElement (Translator.TranslatorDictionaryKeys.PowerUpName, s)) {
				throw new Exception (" unknown powerup '" + s + "'");
			}
		}	
	}
	
	public void Init()
	{
		startTime = Time.time;
		Match.Instance.StartCoroutine(Create());
	}
	
	private IEnumerator Create()
	{
		while(Time.time < startTime+afterSeconds)
		{
			yield return null;
		}

		// Random.Range with ints excludes the upper bound, so every index can be picked; an empty
		// entry results in no power-up.
		var type = possiblePowerUps[UnityEngine.Random.Range(0, possiblePowerUps.Length)];
		
		if(!string.IsNullOrEmpty(type))
		{
            // Ends without spawning when either the player or the arena is missing.
            if (!(Match.Instance.player && Match.Instance.arena)) yield break;

			// A null powerUpLimits falls back to the arena's default limits.
			var limits = powerUpLimits != null ? powerUpLimits : Match.Instance.arena.data.defaultRandomPowerUpLimits;
			//generate valid position in 50 tries
			var tries = 50;
			var position = Vector2.zero;
            // Up to 50 positions are drawn; when none is far enough from the player, the last one
            // drawn is used.
            while (tries-- > 0)
			{
			    position = limits.GetRandomPosition();
			    if (Vector2.Distance(position, Match.Instance.player.transform.position) >=
			        Match.Instance.arena.data.minDistanceToPowerUp)
			    {
			        break;
			    }
			}
			Match.Instance.powerUpFactory.Create(type,position); 
		}
	}
}

public class HordeType {
	public Dictionary<string,HordeGate> gates;
	public HordeSet[] sets;
	
	
	#region data validation 
	
	internal static void ValidateConfigData()
	{
		Debug.Log ("---------- Validating all horde types data");
		var hordeTypes = ConfigData.Instance.data.hordeTypes;
		foreach (KeyValuePair<string,HordeType> pair in hordeTypes) {
			var name = pair.Key;
			try {
				ValidateTypeData (pair.Value);
			} catch (Exception e) {
				// Each type is checked separately and only the message is logged, so one bad type
				// does not hide the errors of the others.
				Debug.LogError ("horde type '" + name + "' :" + e.Message);
			}
		}
	}
	
	private static void ValidateTypeData (HordeType hordeType)
	{
		// A type needs gates, sets, or both; an empty gates map passes, but an empty sets array
		// fails below.
		if (hordeType.gates == null && hordeType.sets == null) {
			throw new Exception ("it has to have eiter gets, sets or both");
		}
		
		if (hordeType.gates != null) {
			foreach (KeyValuePair<string,HordeGate> pair in hordeType.gates) {
				var gateName = pair.Key;
				// Every gate key must also exist in the config gates table.
				if (!ConfigData.Instance.data.gates.ContainsKey (gateName)) {
					throw new Exception ("unkown gate namee '" + gateName + "'");
				}
				try {
					HordeGate.ValidateData (pair.Value);
				} catch (Exception e) {
					throw new Exception ("gate '" + gateName + " :" + e.Message);
				}
			}
		}
		
		if (hordeType.sets != null) {
			if (hordeType.sets.Length == 0) {
				throw new Exception ("sets length is 0");
			}
			for (int i = 0; i < hordeType.sets.Length; i++) {
				try {
					HordeSet.ValidateData (hordeType.sets [i]);
				} catch (Exception e) {
					throw new Exception ("set " + i + " :" + e.Message);
				}
			}
		}
	}
	
	#endregion
}
