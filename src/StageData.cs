public class StageData
{
	public string arena;
	public string[] hordes;
	public bool isAvailable;
	public bool showInMenu;
	public string iconPrefab;
	/// <summary>
	/// -1 marks the value as unset; validation rejects anything below zero.
	/// </summary>
	public int minRequiredQuestNumber = -1;
	/// <summary>
	/// One entry per wave, grouped ten waves per quest; values rise monotonically from 0 to 99.
	/// </summary>
	public int[] percentageOfUsersPerMaxWave = new int[]
	{
		//	QuestNumber 1
		0,		// Land in wave: 1
		10,		// Land in wave: 2
		20,		// Land in wave: 3
		40,		// Land in wave: 4
		45,		// Land in wave: 5
		50,		// Land in wave: 6
		52,		// Land in wave: 7
		55,		// Land in wave: 8
		58,		// Land in wave: 9
		61,		// Land in wave: 10

		//	QuestNumber 2
		65,		// Land in wave: 11
		74,		// Land in wave: 12
		77,		// Land in wave: 13
		80,		// Land in wave: 14
		83,		// Land in wave: 15
		85,		// Land in wave: 16
		89,		// Land in wave: 17
		90,		// Land in wave: 18
		92,		// Land in wave: 19
		93,		// Land in wave: 20

		//	QuestNumber 3
		95,		// Land in wave: 21
		96,		// Land in wave: 22
		97,		// Land in wave: 23
		98,		// Land in wave: 24
		99,		// Land in wave: 25
	};
}
