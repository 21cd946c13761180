using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-character combat, visual and unlock settings; fields have no checks, so values must be set
/// with matching ranges and lengths.
/// </summary>
public class PlayerData {

	public string key;
	/// <summary>
	/// Zero means no tokens are needed to unlock.
	/// </summary>
	public int numTokensToUnlock = 0;
	public float scale;
	public string prefabName;
	public string menuPrefab;
	public string popupPrefab;
	public string tokenPrefab;
	public float swordScale;
	public float slashDamage;
	public string name {
		get {
			// Looked up on every read through the translator by key, so the shown name follows the
			// current language.
			return Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.CharacterName, key);
		}
	}

	public float screenShakeHorizontal = 0;
	public float screenShakeVertical;

	public float hurtTime;
	/// <summary>
	/// Defaults to one hit point when the data leaves this unset.
	/// </summary>
	public int initialHealth = 1;

	public float teleportDelay = 0;
	/// <summary>
	/// 1 keeps the teleport at normal size unless set.
	/// </summary>
	public float teleportScale = 1f;
	public Vector2 teleportOffset;

	// controls how quickly your attack is drawn on screen
	public float attackDrawSpeed;

	// controls how much bigger your sword trail becomes when attacking
	public float normalAttackSwordTrailScale;
	public float finalAttackSwordTrailScale;

	// controls the speed at which your sword trail is animated into place after entering zen mode
	public float finalAttackAngleSpeed;

	// controls the size of the paintbrush used to draw the attack and the slowdown node
	public float pathBrushScale;

	public float pathBrushMinWidth;

	public float pathBrushMaxWidth;

	public bool hideCursorLeftArm;
	public bool hideCursorRightArm;
	public int maxAttackLength;

	public int minNodesToActivateFinalAttack;
	public int minComboToActivateFinalAttack;
	public float slowMotionSpeed;
	public bool restartHordeAfterHit;
	public bool tapToRunInterruptsCachedPaths;



	public bool reflectBullets;

	public string[] bulletImmunities;

	public bool linearDash;

	public bool dashImmediately;

	public float slashAcceleration;

	public float slashDeceleration;

	public float slashDecelerationStart;

	public float slashDecelerationMinSpeed;

	public float slashVsPrecedingMovementRatio;

	public string[] deathAnimations;

	public float[] comboMultPerHit;

	public float[] minTrailWidthProportionPerNumberOfNodes;

	public string[][] finalAttackBullets;

	public string[][] finalAttackWaves;

	public string[] finalAttackAnimation;

	public string finalAttackAudio;

	public bool finalAttackIncludesSheatSwords;

	/// <summary>
	/// Defaults to a single entry of 1, meaning normal speed, when no per-stage slow motion is
	/// given.
	/// </summary>
	public float[] finalAttackSlowMotionSpeed = new float[]{1f};

	public Dictionary<string, ItemData> store;
}
