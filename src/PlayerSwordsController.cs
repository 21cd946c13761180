/*
 * Builds two normal swords and two final swords from the Player's references in Awake, with index
 * 0 for the left and 1 for the right. NormalSword and FinalSword switch which pair is shown.
 * SetDamage applies to all four swords. The normal and final sword on each side share arm and
 * sword pivots, so turning or aligning the normal swords also moves the final ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSwordsController : MonoBehaviour {
	
	private Player player;

	private List<PlayerSword> swords = new List<PlayerSword>();
	private List<PlayerSword> finalSwords = new List<PlayerSword>();
	
	public float latestAngle { get; private set; }
	
	private void Awake () {
		this.player = gameObject.GetComponent<Player>();
		
		PlayerSword leftSword = new PlayerSword();
		// Normal swords get no trail, so trail width and trail enabling have no effect on them.
		leftSword.Init(this.player.leftArmPivot, this.player.leftSwordPivot, this.player.leftSword, null);
		this.swords.Add(leftSword);

		PlayerSword rightSword = new PlayerSword();
		rightSword.Init(this.player.rightArmPivot, this.player.rightSwordPivot, this.player.rightSword, null);
		this.swords.Add(rightSword);

		PlayerSword leftFinalSword = new PlayerSword();
		// The final swords use the same pivots as the normal swords on that side.
		leftFinalSword.Init(this.player.leftArmPivot, this.player.leftSwordPivot, this.player.leftFinalSword, this.player.leftFinalSwordTrail);
		this.finalSwords.Add(leftFinalSword);

		PlayerSword rightFinalSword = new PlayerSword();
		rightFinalSword.Init(this.player.rightArmPivot, this.player.rightSwordPivot, this.player.rightFinalSword, this.player.rightFinalSwordTrail);
		this.finalSwords.Add(rightFinalSword);
	}

	public void NormalSword() {
		
		finalSwords[0].SetActive(false);
		finalSwords[1].SetActive(false);

		// The normal sword scale is the stored sword size times the player's sword scale.
		float swordSize = MetaGame.Instance.currentCharacterStore["swordSize"].currentValue;
		for (int i = 0; i < this.swords.Count; i++) {
			PlayerSword sword = this.swords[i];
			sword.Scale(swordSize * player.data.swordScale);
			sword.SetActive(true);
		}
	}
	
	public void TrailsWidth(int numNodes) {

		float swordSize = MetaGame.Instance.currentCharacterStore["swordSize"].currentValue;

		this.player.leftSwordTrailTest.maxWidth = this.player.data.normalAttackSwordTrailScale * swordSize;
		this.player.rightSwordTrailTest.maxWidth = this.player.leftSwordTrailTest.maxWidth;

		// The table must have at least one entry. Its last entry is the default; for example, with
		// 4 entries, numNodes 2 uses entry 2 and numNodes 7 uses entry 3.
		float normalWidthProportion = this.player.data.minTrailWidthProportionPerNumberOfNodes[this.player.data.minTrailWidthProportionPerNumberOfNodes.Length - 1];
		if (numNodes < this.player.data.minTrailWidthProportionPerNumberOfNodes.Length) {
			normalWidthProportion = this.player.data.minTrailWidthProportionPerNumberOfNodes[numNodes];
		}

		// The minimum width is the maximum width times the chosen proportion.
		this.player.leftSwordTrailTest.minWidth = this.player.leftSwordTrailTest.maxWidth * normalWidthProportion;
		this.player.rightSwordTrailTest.minWidth = this.player.leftSwordTrailTest.minWidth;
	}
	
	public void FinalSword() {
		
		swords[0].SetActive(false);
		swords[1].SetActive(false);

		float swordSize = MetaGame.Instance.currentCharacterStore["finalSwordSize"].currentValue;
		for (int i = 0; i < this.finalSwords.Count; i++) {
			PlayerSword sword = this.finalSwords[i];
			sword.SetActive(true);
			// The trail width and scale use finalSwordSize, not swordSize.
			sword.TrailWidth(this.player.data.finalAttackSwordTrailScale * swordSize);
			sword.Scale(swordSize);
		}
	}
	
	public void SetDamage(float damage, eHurtType hurtType) {
		for (int i = 0; i < this.swords.Count; i++) {
			PlayerSword sword = this.swords[i];
			sword.HurtType(hurtType, damage);
			// Trails show only while damage is positive.
			sword.TrailEnabled = damage > 0;
		}
		for (int i = 0; i < this.finalSwords.Count; i++) {
			PlayerSword sword = this.finalSwords[i];
			sword.HurtType(hurtType, damage);
			sword.TrailEnabled = damage > 0;
		}
	}
	
	public void UpdateAngle(float leftSwordAngle, float rightSwordAngle) {
		// Only the left angle is kept.
		latestAngle = leftSwordAngle;
		this.swords[0].UpdateAngle(leftSwordAngle);
		this.swords[1].UpdateAngle(rightSwordAngle);
	}

	public void BeforeAttack() {
		// Because the pivots are shared, this also aligns the final swords.
		this.swords[0].BeforeAttack();
		this.swords[1].BeforeAttack();
	}
}
