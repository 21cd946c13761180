// Stands in for NativeShare (the device's share sheet): logs what it is asked to share.
using UnityEngine;

public class NativeShare : MonoBehaviour {
	public void ShareScreenshotWithText(string text) => Debug.Log("NativeShare: share a screenshot with \"" + text + "\"");
}
