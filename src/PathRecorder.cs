using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records one drawn path. While recording, the pointer (the mouse through Camera.main) drags the
/// cursor, and a node is added each time it has moved minDistanceBetweenNodes from the last one,
/// until the path is as long as the character's maxAttackLength (0 = no limit).
/// </summary>
public class PathRecorder : MonoBehaviour {

	/// <summary>
	/// How far the pointer moved in the last frame; 0 while it stands still.
	/// </summary>
	public float LastDrawnDistance { get; private set; }
	/// <summary>
	/// Nodes drawn closer than tooCloseAlertEnemyDistance to an enemy; counted only when the
	/// recording was started with the too-close alert.
	/// </summary>
	public int numDrawOverEnemies { get; private set; }

	private PathRecorderData data;
	private List<Node> nodes = new List<Node>();
	private PlayerCursor cursor;
	private bool recording;
	private bool tooCloseAlert;
	private float length;
	private Vector3 lastPointer;

	public void Init() {
		data = ConfigData.Instance.data.pathRecorderData;
	}

	public void StartRecording(PlayerCursor cursor, bool tooCloseAlert) {
		ResetPath();
		this.cursor = cursor;
		this.tooCloseAlert = tooCloseAlert;
		recording = true;
		lastPointer = Pointer();
		cursor.transform.position = lastPointer;
		cursor.gameObject.SetActive(true);
		cursor.trail.Init(Mathf.Max(Match.Instance.player.data.maxAttackLength, 1));
		AddNode(lastPointer);
	}

	public void StopRecording() {
		if (!recording) {
			return;
		}
		recording = false;
		LastDrawnDistance = 0;
		cursor.trail.Finish();
		cursor.gameObject.SetActive(false);
	}

	public void ResetPath() {
		StopRecording();
		nodes.Clear();
		length = 0;
		numDrawOverEnemies = 0;
	}

	/// <summary>
	/// A copy of the path, or null when nothing was drawn.
	/// </summary>
	public List<Node> GetPath() {
		return nodes.Count > 0 ? new List<Node>(nodes) : null;
	}

	void Update() {
		if (!recording) {
			return;
		}
		Vector3 pointer = Pointer();
		LastDrawnDistance = Vector2.Distance(pointer, lastPointer);
		lastPointer = pointer;
		cursor.transform.position = pointer;

		float step = Vector2.Distance(nodes[nodes.Count - 1].pos, pointer);
		int maxLength = Match.Instance.player.data.maxAttackLength;
		if (step >= data.minDistanceBetweenNodes && (maxLength <= 0 || length + step <= maxLength)) {
			length += step;
			AddNode(pointer);
			cursor.trail.PathTraveled(length);
		}
	}

	private static Vector3 Pointer() {
		Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pointer.z = 0;
		return pointer;
	}

	/// <summary>
	/// The command is the turn from the previous segment to the new one: clockwise is Right.
	/// </summary>
	private void AddNode(Vector3 pos) {
		Node.Command command = Node.Command.Left;
		if (nodes.Count >= 2) {
			Vector3 a = nodes[nodes.Count - 1].pos - nodes[nodes.Count - 2].pos;
			Vector3 b = pos - nodes[nodes.Count - 1].pos;
			command = a.x * b.y - a.y * b.x < 0 ? Node.Command.Right : Node.Command.Left;
		}
		nodes.Add(new Node(pos, command));

		if (tooCloseAlert) {
			bool overEnemy = false;
			foreach (Enemy enemy in Match.Instance.enemyFactory.elements) {
				overEnemy |= Vector2.Distance(enemy.transform.position, pos) < ConfigData.Instance.data.tooCloseAlertEnemyDistance;
			}
			if (overEnemy) {
				numDrawOverEnemies++;
			}
		}
	}
}
