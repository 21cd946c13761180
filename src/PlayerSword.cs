/*
 * Wraps one sword: its arm pivot turns by angle, its sword pivot aligns to the arm before an
 * attack, and the sword object is scaled. Init must run before any other call.
 */
using UnityEngine;

public class PlayerSword {

	private GameObject armPivot;
	private GameObject swordObject;
	private Sword sword;
	private TrailRenderer swordTrail;
	private Vector3 originalSwordPivotScale;
	private GameObject swordPivot;

	public void Init(GameObject armPivot, 
	                 GameObject swordPivot, 
	                 GameObject swordObject,
	                 TrailRenderer swordTrail) {
		this.armPivot = armPivot;
		this.swordPivot = swordPivot;
		this.swordObject = swordObject;
		this.swordTrail = swordTrail;

		// The pivot scale is saved so that Scale can always restore it.
		this.originalSwordPivotScale = swordPivot.transform.localScale;
		
		// The trail may be null, and every trail setter then does nothing.
		if (swordTrail != null) {
			swordTrail.sortingLayerName = "default";
			swordTrail.sortingOrder = 3;
		}
		
		this.sword = this.swordObject.GetComponent<Sword>();

		Scale(MetaGame.Instance.currentCharacterStore["swordSize"].currentValue);
	}

	public void BeforeAttack() {
		this.swordPivot.SetActive(true);
		this.swordPivot.transform.rotation = this.armPivot.transform.rotation;
	}
	
	public void UpdateAngle(float angle) {
		armPivot.transform.rotation = Quaternion.Euler(0, 0, angle);
	}

	public void TrailWidth(float width) {
		if (swordTrail != null) {
			swordTrail.startWidth = width;
		}
	}
	
	public bool TrailEnabled {
		set {
			if (swordTrail != null) {
				swordTrail.enabled = value;
			}
		}
	}
	
	public void Scale(float scale) {
		swordPivot.transform.localScale = originalSwordPivotScale;
		// A scale of 2 gives a sword scale of 1.4.
		float swordScale = scale * 0.7f;
		swordObject.transform.localScale = new Vector2(swordScale, swordScale);
	}

	public void HurtType(eHurtType hurtType, float damage) {
		sword.HurtType(hurtType, damage);
	}
	
	public void SetActive(bool value) {
		swordObject.SetActive(value);
	}
}
