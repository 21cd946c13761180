/// <summary>
/// Marks whether a running operation has been called off; Reset arms it again.
/// </summary>
public class CancellationToken
{
	public bool IsCancelled { get; private set; }

	public void Cancel()
	{
		IsCancelled = true;
	}

	public void Reset()
	{
		IsCancelled = false;
	}
}
