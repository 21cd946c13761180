/*
 * Plain data for one step of a translated multi-step message.
 */
using UnityEngine;

public class MessageStep {
	public string message;
	public string button;
	public string prefab;
	public int[] highlightObjects;
	public bool waitForEvent;
}
