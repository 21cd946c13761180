using UnityEngine;

/// <summary>
/// One point of a drawn path; command tells which way the path turns there.
/// </summary>
public class Node {

	public enum Command {
		Left,
		Right
	}

	public Vector3 pos;
	public Command command;

	public Node(Vector3 pos, Command command) {
		this.pos = pos;
		this.command = command;
	}
}
