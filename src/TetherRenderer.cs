/*
 * Draws a two-point line from this object to its parent each late update while the LineRenderer is
 * enabled; Show and Hide toggle it.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class TetherRenderer : MonoBehaviour {
	private LineRenderer lineRenderer;

	void Awake () {
		lineRenderer = GetComponent<LineRenderer>();
	}
	public void Show() {
		lineRenderer.enabled = true;
	}
	public void Hide() {
		lineRenderer.enabled = false;
	}
	void LateUpdate () {
		if (lineRenderer.enabled && transform.parent != null) {
			lineRenderer.SetPosition(0, transform.position);
			lineRenderer.SetPosition(1, transform.parent.position);
		}
	}
}
