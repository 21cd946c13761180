/// <summary>
/// Where the current horde stood when a continue was saved, so the restored match resumes there.
/// </summary>
public class HordePersistenceData {
	public int hordeIndex;
	public string hordeTypeName;
	public bool isCatchupWaves;
	public int catchupWavesIndex;
}
