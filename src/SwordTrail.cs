/*
 * Builds a fading ribbon mesh behind a moving object during one swipe. Init clears the nodes and
 * makes the mesh opaque, each PathTraveled call adds a node once the object has moved far enough,
 * and Finish raises the last nodes' U and starts the fade. SwordTrailRenderer owns the separate
 * mesh object, its materials and the fade coroutine; SwordTrail destroys that object with itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RibbonKit;

public class SwordTrail : MonoBehaviour {
	public GameObject parentObject;
	public Material[] materials;

	public List<RibbonNode> nodes = new List<RibbonNode>();
	public float minWidth = 4;
	public float maxWidth = 6;

	private Vector2 initPos;
	private Vector2 latestPos;
	private bool inited;
	private float totalLength;
	private float currentLenght;

	private GameObject meshObject;
	private SwordTrailRenderer swordTrailRenderer;

	/// <summary>
	/// The first minStartLenght of travel maps U from 0 to startTexturePercentage, the last
	/// minFinishLenght maps it from finishTexturePercentage to 1, and the middle spans the two.
	/// </summary>
	private float minStartLenght = 15;
	private float startTexturePercentage = 0.4f;
	private float minFinishLenght = 15;
	private float finishTexturePercentage = 0.7f;
	private float distanceBetweenNodes = 2;

	void Awake() {
		meshObject = new GameObject("meshObject_" + name); // instantiate because we dont want to draw it in local coordinates
		if (Match.HasInstance) meshObject.transform.parent = Match.Instance.transform;
		swordTrailRenderer = meshObject.AddComponent<SwordTrailRenderer>();
		swordTrailRenderer.Init(materials);

		// Replaces any inspector value, so nodes follow this object's own transform.
		parentObject = gameObject;
	}
	void OnDestroy() {
		Destroy(meshObject);
	}
	public void Init (float totalLength) {
		gameObject.SetActive(true);

		this.totalLength = totalLength;
		currentLenght = 0;
		inited = true;

		nodes.Clear();
		swordTrailRenderer.StartDrawing();
		initPos = parentObject.transform.position;
		latestPos = initPos;
	}
	public void Finish(float lenght = 0, float secondsBeforeStartFading = 0.15f, float secondsToFade = 0.25f) {
		// Finish without a prior Init, or a second Finish, does nothing.
		if (!inited) return;

		if (lenght > 0) PathTraveled(lenght);

		// Cleared before the fade so later PathTraveled calls add no nodes.
		inited = false;

		swordTrailRenderer.Fade(secondsBeforeStartFading, secondsToFade);
		SetLatestNodeTexture();
	}
	public void PathTraveled(float lenght) {
		currentLenght = lenght;
		UpdateNodes();
	}
	void UpdateMesh() {
		Ribbon.SetLeftNormalsFromTangents(nodes);
		Ribbon.SetDistances(nodes);
		Ribbon.RenderRibbonMesh(nodes, swordTrailRenderer.mesh);
	}
	void UpdateNodes() {
		if (!inited) return;

		Vector2 pos = parentObject.transform.position;
		if (Vector2.Distance(pos, latestPos) < distanceBetweenNodes) return; // if distance smaller than minimum, dont add node, wait until more movement
		latestPos = pos;

		// Width grows linearly with progress, e.g. length 50 of 100 with widths 4 to 6 gives 5.
		float width = minWidth + (maxWidth - minWidth)*currentLenght/totalLength;
		RibbonNode node = new RibbonNode(pos,width,width);

		if (totalLength <= minStartLenght + minFinishLenght) { // if the whole lenght is too small, just do 1 transition for the whole lenght
			node.U = currentLenght/totalLength;
		} else if (currentLenght <= minStartLenght) {
			node.U = startTexturePercentage * currentLenght / minStartLenght;
		} else if (currentLenght >= totalLength - minFinishLenght) {
			float totalFinishLength = totalLength - minFinishLenght;
			// E.g. total 100, current 90: totalFinishLength is 85, so U = 0.7 + 0.3*(5/15) = 0.8.
			node.U = finishTexturePercentage + (1-finishTexturePercentage) * (currentLenght - totalFinishLength)/(totalLength - totalFinishLength);
		} else {
			// E.g. total 100, current 50: U = 0.4 + 0.3*(35/70) = 0.55.
			node.U = startTexturePercentage + (finishTexturePercentage-startTexturePercentage) * (currentLenght - minStartLenght)/(totalLength - minFinishLenght - minStartLenght);
		}

		node.LeftV = 0f;
		node.RightV = 1f;

		nodes.Add(node);

		UpdateMesh();
	}
	void SetLatestNodeTexture() { // this is to ajust the last node to be in the 'final' transition no matter how long we traveled
		if (nodes.Count < 2) return;
		// Raises U of up to the last four nodes to at least 1, 0.9, 0.8 and 0.7, counting back
		// from the newest; higher values are kept.
		int maxNodes = nodes.Count > 4 ? 4 : nodes.Count;
		for (int i = 0; i < maxNodes; i++) {
			int latestNodeIndex = nodes.Count - 1 - i;
			RibbonNode rn = nodes[latestNodeIndex];
			float threshold = 1f - (i*0.1f);
			if (rn.U < threshold) {
				rn.U = threshold;
				nodes[latestNodeIndex] = rn;
			}
		}
		UpdateMesh();
	}
}

class SwordTrailRenderer : MonoBehaviour {
	private MeshRenderer meshRenderer;
	public Mesh mesh;

	private IEnumerator fadingCoroutine;

	public void Init (Material[] materials) {
		meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.materials = materials;

		mesh = gameObject.AddComponent<MeshFilter>().mesh;
	}
	public void StartDrawing() {
		// Cancels a fade still running from the previous swipe, so it cannot lower the alpha or
		// clear the new mesh.
		StopFade();
		ChangeAlpha(1);
	}
	public void Fade(float secondsBeforeStartFading, float secondsToFade) {
		StopFade();
		fadingCoroutine = FadeMesh(secondsBeforeStartFading, secondsToFade);
		StartCoroutine(fadingCoroutine);
	}
	private void StopFade() {
		if (fadingCoroutine != null) {
			StopCoroutine(fadingCoroutine);
			fadingCoroutine = null;
		}
	}
	IEnumerator FadeMesh(float secondsBeforeStartFading, float secondsToFade) {
		yield return new WaitForSeconds(secondsBeforeStartFading);
		float myAlpha = 1;
		float fadeSpeed = 1f/secondsToFade;
		// Alpha drops by deltaTime/secondsToFade each frame, e.g. 0.25 s takes about 15 frames at
		// 60 fps, after which the mesh is cleared.
		while (myAlpha > 0) {
			myAlpha -= Time.deltaTime*fadeSpeed;
			ChangeAlpha(myAlpha);
			yield return null;
		}
		mesh.Clear();
		fadingCoroutine = null;
	}
	void ChangeAlpha (float alpha) {
		foreach (Material mat in meshRenderer.materials) {
			mat.color = new Color(1,1,1,alpha);
		}
	}
}
