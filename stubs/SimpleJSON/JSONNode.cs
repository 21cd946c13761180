// Stands in for SimpleJSON: the game imports its namespace and uses nothing from it.
namespace SimpleJSON {
	public class JSONNode {}
}
