// The start: does what the Unity player does (filled by the start issue).
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
