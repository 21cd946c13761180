/// <summary>
/// pathRecorderData in general.bytes.
/// </summary>
public class PathRecorderData {
	/// <summary>
	/// The drawn path gets a new node each time the pointer has moved this far from the last one.
	/// </summary>
	public float minDistanceBetweenNodes;
}
