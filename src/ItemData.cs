/// <summary>
/// Describes one upgradeable skill through arrays of per-level values and costs, indexed by level,
/// with the current level read from MetaGame for this item's type. CheckIfDataIsOk requires both
/// arrays to be set and of equal length, and maxLevel is the last index. Any lookup past the end
/// returns the last entry.
/// </summary>
public class ItemData
{
	public string textureName;
	public string prefabName;
	public string type;
	public float[] valuePerLevel = null;
	public int[] costPerLevel = null;

	public void CheckIfDataIsOk()
	{
		if (valuePerLevel == null)
		{
			throw new System.Exception("valuePerLevel undefined for " + type);
		}
		if (costPerLevel == null)
		{
			throw new System.Exception("costPerLevel undefined for " + type);
		}
		if (valuePerLevel.Length != costPerLevel.Length)
		{
			throw new System.Exception("valuePerLevel and costPerLevel have to be same size at " + type);
		}
	}

	public int maxLevel { get { return valuePerLevel.Length - 1; } }

	public int CostForLevel(int level)
	{
		if (level >= costPerLevel.Length)
		{
			return costPerLevel[costPerLevel.Length - 1];
		}
		return costPerLevel[level];
	}

	public int currentLevel
	{
		get { return MetaGame.Instance.GetCurrentCharacterSkill(type); }
	}

	float getValue(int theLevel)
	{
		if (theLevel >= valuePerLevel.Length)
		{
			return valuePerLevel[valuePerLevel.Length - 1];
		}
		return valuePerLevel[theLevel];
	}

	public float currentValue
	{
		get { return getValue(currentLevel); }
	}

	public float nextValue
	{
		get { return getValue(currentLevel + 1); }
	}

	public int costForNextLevel
	{
		get { return CostForLevel(currentLevel + 1); }
	}

	public bool CanBuyIt()
	{
		// Both checks are needed because a cost lookup at maxLevel + 1 clamps to the top cost and
		// never fails.
		return MetaGame.Instance.cash >= costForNextLevel
			&& currentLevel < maxLevel;
	}
}
