/*
 * Holds scene references to the cursor's arm pivots and its trail.
 */
using UnityEngine;

public class PlayerCursor : MonoBehaviour {

	public GameObject leftArmPivot;
	public GameObject rightArmPivot;
	public SwordTrail trail;
}
