using UnityEngine;

/// <summary>
/// The defaults here match the small pack. Each Compute method below overrides the fields it needs
/// before use.
/// </summary>
public class ComputePackRewardsParameters
{
	public int minAmountOfLockedCharacters = 1;
	public int totalTokensToGive = ComputePackRewards.SMALL_PACK_TOKENS;
	public float minPercentageOfBearTokens = 50;
	public float maxPercentageOfBearTokens = 69;
	public int minCharacterEnvelopes = 5;
	public int maxCharacterEnvelopes = 5;
	public int totalEnvelopes = 8;
	public int minAmountOfCharacterTokensLeftToConsiderSecondCharacterSelection = 40;
	public int maxAmountOfCharactersToConsiderForASingleCharacterEnvelope = 3;
}

public class ComputePackRewards
{
	public const int BIG_PACK_TOKENS = 90;
	public const int SMALL_PACK_TOKENS = 35;

	ComputePackRewardsParameters parameters;

	int numCharacterTokensGiven;
	int numItemTokensGiven;
	System.Collections.Generic.List<PackReward> rewards;
	System.Collections.Generic.List<PackReward> itemRewards;

	int minCharacterTokensToGive;
	int maxCharacterTokensToGive;
	int desiredCharacterTokensToGive;

	int itemTokensToGive;
	
	int numCharacterEnvelopes;
	int numCharacterEnvelopesLeft;
	
	int numItemEnvelopes;
	
	int numEnvelopesLeft;
	
	System.Collections.Generic.List<string> unusedCharacters;
	System.Collections.Generic.List<string> unusedItems;
	
	/// <summary>
	/// With 90 tokens at 55% to 69%, character tokens range from 49 (49.5 truncated) to 62 (62.1
	/// truncated).
	/// </summary>
	public System.Collections.Generic.List<PackReward> ComputeBigTokenPackRewards()
	{
		ComputePackRewardsParameters parameters = new ComputePackRewardsParameters();
		
		parameters.minAmountOfLockedCharacters = 1;
		parameters.totalTokensToGive = BIG_PACK_TOKENS;
		parameters.minCharacterEnvelopes = 5;
		parameters.maxCharacterEnvelopes = 5;
		parameters.totalEnvelopes = 8;
		parameters.minPercentageOfBearTokens = 55f;
		parameters.maxPercentageOfBearTokens = 69f;
		
		return ComputeTokenPackRewards(parameters);
	}
	
	/// <summary>
	/// With 35 tokens at 50% to 69%, character tokens range from 17 (17.5 truncated) to 24 (24.15
	/// truncated).
	/// </summary>
	public System.Collections.Generic.List<PackReward> ComputeSmallTokenPackRewards()
	{
		ComputePackRewardsParameters parameters = new ComputePackRewardsParameters();
		
		parameters.minAmountOfLockedCharacters = 1;
		parameters.totalTokensToGive = SMALL_PACK_TOKENS;
		parameters.minCharacterEnvelopes = 5;
		parameters.maxCharacterEnvelopes = 5;
		parameters.totalEnvelopes = 8;
		parameters.minPercentageOfBearTokens = 50f;
		parameters.maxPercentageOfBearTokens = 69f;

		return ComputeTokenPackRewards(parameters);
	}
	
	void Init(ComputePackRewardsParameters parameters)
	{
		this.parameters = parameters;
		
		minCharacterTokensToGive = (int)(parameters.totalTokensToGive * parameters.minPercentageOfBearTokens / 100f);
		maxCharacterTokensToGive = (int)(parameters.totalTokensToGive * parameters.maxPercentageOfBearTokens / 100f);
		// Random.Range with ints excludes its max, so the +1 lets maxCharacterTokensToGive itself
		// be drawn.
		desiredCharacterTokensToGive = UnityEngine.Random.Range(minCharacterTokensToGive, maxCharacterTokensToGive+1);

		unusedCharacters = MetaGame.Instance.GetLockedCharacters();
		// Sorts ascending by tokens left. Index 0 is the character closest to unlock, and the last
		// index is the furthest.
		unusedCharacters.Sort((string a, string b) => {  return CharacterTokensLeft(a).CompareTo(CharacterTokensLeft(b)); });
		
		numCharacterTokensGiven = 0;
		numItemTokensGiven = 0;
		
		rewards = new System.Collections.Generic.List<PackReward>();
		
		// Capped by the number of locked characters, so this is 0 when none are locked and 1 when
		// only one is.
		numCharacterEnvelopes = UnityEngine.Mathf.Min(unusedCharacters.Count, UnityEngine.Random.Range(parameters.minCharacterEnvelopes, parameters.maxCharacterEnvelopes));
		numCharacterEnvelopesLeft = numCharacterEnvelopes;
		
		numEnvelopesLeft = parameters.totalEnvelopes;
	}

	/// <summary>
	/// Returns null when no character reward can be placed. ComputeItemTokens always returns true.
	/// </summary>
	System.Collections.Generic.List<PackReward> ComputeTokenPackRewards(ComputePackRewardsParameters parameters)
	{
		Init(parameters);

		if (!ComputeCharacterTokens())
			return null;
		
		if (!ComputeItemTokens())
			return null;

		AddCharacterTokensIfNotEnoughItemTokens();

		return rewards;
	}

	// we sum up all tokens given, the char tokens and item tokens
	// if it doesn't reach the totalTokensToGive we add more tokens to each envelope
	// so the total amount of tokens is hopefully reached
	void AddCharacterTokensIfNotEnoughItemTokens()
	{
		// Each pass of the while loop hands out one token per character reward that can still take
		// one. numTokens caps the number of passes, so the loop ends even when every reward is
		// full.
		int tokensLeftToGive = parameters.totalTokensToGive - numCharacterTokensGiven - numItemTokensGiven;
		int numTokens = tokensLeftToGive;

		while (tokensLeftToGive > 0 && numTokens-- > 0)
		{
			foreach (PackReward reward in rewards)
			{
				if (reward.characterToken != null && CharacterTokensLeft(reward.characterToken) > reward.characterTokenNum)
				{
					reward.characterTokenNum++;
					numCharacterTokensGiven++;
					tokensLeftToGive -= 1;

					if (tokensLeftToGive <= 0)
						break;
				}
			}
		}
	}
	
	bool ComputeCharacterTokens()
	{
		// One envelope means exactly one character is locked, because the envelope count is capped
		// by that number.
		if (numCharacterEnvelopes == 1)
			return ComputeCharacterTokensForASingleCharacterEnvelope();
		
		return ComputeCharacterTokensForMoreThanOneCharacterEnvelope();
	}
	
	// compute character tokens only for a single envelope
	bool ComputeCharacterTokensForASingleCharacterEnvelope()
	{
		// The list is sorted ascending, so the candidates are the first few characters, up to
		// maxAmountOfCharactersToConsiderForASingleCharacterEnvelope, that can still take
		// minCharacterTokensToGive.
		var charsMoreThanEnoughTokens = new System.Collections.Generic.List<string>();

		// first fill the list with all the characters that have enough tokens to be rewarded
		foreach (string characterName in unusedCharacters)
		{
			// the original condition to filter which characters we want, was to allow
			// only characters with more than 1/2 of numTokensToUnlock
			// but apparently this doesn't lead to enough diversity
			// so now we just bring up all those characters with at least minCharacterTokensToGive tokens left
			if (CharacterTokensLeft(characterName) >= minCharacterTokensToGive)
			{
				charsMoreThanEnoughTokens.Add(characterName);

				if (charsMoreThanEnoughTokens.Count >= parameters.maxAmountOfCharactersToConsiderForASingleCharacterEnvelope)
					break;
			}
		}

		// and if the list contains any character we pick one at random
		if (charsMoreThanEnoughTokens.Count <= 0)
			return false;

		var selectedCharacterName = charsMoreThanEnoughTokens[UnityEngine.Random.Range(0, charsMoreThanEnoughTokens.Count)];
		AddCharacterReward(selectedCharacterName);

		return true;
	}
	
	// compute character tokens for more than one envelope
	bool ComputeCharacterTokensForMoreThanOneCharacterEnvelope()
	{
		// With no locked characters numCharacterEnvelopes is 0. Returning here keeps
		// AddCharacterReward from dividing by it.
		if (unusedCharacters.Count < parameters.minAmountOfLockedCharacters)
			return false;
			
		// the characters with less character tokens left
		
		int minTokensLeft = CharacterTokensLeft(unusedCharacters[0]);

		// Adds the fewest-left and the most-left characters. If even these two together cannot
		// absorb minCharacterTokensToGive, the pack is rejected.
		if (unusedCharacters.Count > 1)
			minTokensLeft += CharacterTokensLeft(unusedCharacters[unusedCharacters.Count - 1]);

		if (minTokensLeft < minCharacterTokensToGive)
			return false;

		// give the reward to the lowest character locked
		AddCharacterReward(unusedCharacters[0]);
		
		// select randomly also between the ones that have lots of character tokens still left
		AddRandomCharacterSelectedFromTheOnesWithPlentyOfTokensLeft();

		// add the rest of the rewards randomly
		AddTheRestOfRandomCharactersRewards();

		// if we should give more tokens to reach minCharacterTokensToGive, give them
		AddExtraCharacterTokensIfNecessary();

		return true;
	}
	
	void AddRandomCharacterSelectedFromTheOnesWithPlentyOfTokensLeft()
	{
		if (unusedCharacters.Count <= 0)
			return;

		var charsWithLotsOfTokensLeft = new System.Collections.Generic.List<string>();
		
		foreach (string characterName in unusedCharacters)
		{
			// The threshold is the larger of the two values. Example: small pack min 17, first
			// reward 3, threshold max(40, 14) = 40.
			if (CharacterTokensLeft(characterName) >= Mathf.Max(
				parameters.minAmountOfCharacterTokensLeftToConsiderSecondCharacterSelection,
				minCharacterTokensToGive - numCharacterTokensGiven))
			{
				charsWithLotsOfTokensLeft.Add(characterName);
			}
		}
		
		if (charsWithLotsOfTokensLeft.Count > 0)
		{
			var characterName = charsWithLotsOfTokensLeft[UnityEngine.Random.Range(0, charsWithLotsOfTokensLeft.Count)];
			AddCharacterReward(characterName);
		}
		else
		{
			// if none was in the second condition, we use the char with most tokens left
			var characterName = unusedCharacters[unusedCharacters.Count-1];
			AddCharacterReward(characterName);
		}
	}
	
	void AddCharacterReward(string characterName)
	{
		var reward = new PackReward();
		reward.characterToken = characterName;
		
		// calculate a random number of tokens to give
		int minTokensToGivePerEnvelope = minCharacterTokensToGive / numCharacterEnvelopes;
		int maxTokensToGivePerEnvelope = maxCharacterTokensToGive / numCharacterEnvelopes;
		
		reward.characterTokenNum = UnityEngine.Mathf.Min(CharacterTokensLeft(characterName), UnityEngine.Random.Range(minTokensToGivePerEnvelope, maxTokensToGivePerEnvelope+1));
		// Keeps the running total from passing maxCharacterTokensToGive. Once the budget is spent
		// this can be 0.
		reward.characterTokenNum = UnityEngine.Mathf.Min(reward.characterTokenNum, maxCharacterTokensToGive - numCharacterTokensGiven);
		
		numCharacterTokensGiven += reward.characterTokenNum;
		
		numEnvelopesLeft--;
		numCharacterEnvelopesLeft--;
		
		// Removing the character keeps it out of later picks, so no character fills two envelopes.
		unusedCharacters.Remove(characterName);
		
		rewards.Add(reward);
	}
	
	void AddTheRestOfRandomCharactersRewards()
	{
		// Stops when the character envelopes, the max token budget or the locked characters run
		// out, whichever comes first.
		while (numCharacterEnvelopesLeft > 0 && numCharacterTokensGiven < maxCharacterTokensToGive && unusedCharacters.Count > 0)
		{
			var characterName = unusedCharacters[UnityEngine.Random.Range(0, unusedCharacters.Count)];
			AddCharacterReward(characterName);
		}
	}
	
	void AddExtraCharacterTokensIfNecessary()
	{
		// add one extra token to compensate for the rounded amounts
		int tokensToGive = desiredCharacterTokensToGive - numCharacterTokensGiven + 1;
		
		// Tops up only to desiredCharacterTokensToGive. The tokensToGive counter bounds the passes
		// when no reward can take more.
		while (numCharacterTokensGiven < desiredCharacterTokensToGive && tokensToGive-- > 0)
		{
			foreach (PackReward reward in rewards)
			{
				if (reward.characterToken != null && CharacterTokensLeft(reward.characterToken) > reward.characterTokenNum)
				{
					reward.characterTokenNum++;
					numCharacterTokensGiven++;
				}
				
				if (numCharacterTokensGiven >= desiredCharacterTokensToGive)
					break;
			}
		}
	}
	
	bool ComputeItemTokens()
	{
		itemRewards = new System.Collections.Generic.List<PackReward>();
		
		// The items get whatever the characters left. Example: 35 total minus 20 character tokens
		// leaves 15 for items.
		itemTokensToGive = parameters.totalTokensToGive - numCharacterTokensGiven;
		
		// get all locked items
		unusedItems = MetaGame.Instance.GetAllLockedItems();
		
		// get max Item envelopes
		numItemEnvelopes = UnityEngine.Mathf.Min(numEnvelopesLeft, unusedItems.Count);
		
		SelectRandomItems();
		AssignItemTokens();
		
		return true;
	}

	void SelectRandomItems()
	{
		RandomWithBias random = new RandomWithBias();

		random.Generate(unusedItems.Count, index => MetaGame.Instance.TokensLeftForItem(unusedItems[index]) < 21 ? 200 : 100);

		int tokens = 0;
		
		// select random items
		for (int i=0; i<numItemEnvelopes; i++)
		{
			int pickedIndex = random.PickRandom();
			if (pickedIndex == -1)
				break;

			string itemName = unusedItems[pickedIndex];

			AddItemReward(itemName);
			random.RemoveItem(pickedIndex);
			tokens += MetaGame.Instance.TokensLeftForItem(itemName);
		}
		
		// If the picked items cannot absorb the item budget, the reward with the fewest tokens
		// left is swapped for a random item with more.
		while (tokens < itemTokensToGive && unusedItems.Count > 0)
		{
			// search the itemReward with less item tokens left
			int min = int.MaxValue;
			PackReward minReward = null;
			
			foreach (PackReward reward in itemRewards)
			{
				int tokensLeft = MetaGame.Instance.TokensLeftForItem(reward.itemToken);
				
				if (tokensLeft < min)
				{
					min = tokensLeft;
					minReward = reward;
				}
			}
			
			if (minReward != null)
			{
				// remove ALL the items that has <= min (it means all
				// the items that has same or less tokens than min)
				// so the smallest item is removed and also every other item
				// that has the same amount of tokens left that the smallest item
				// has.
				
				var removeItems = new System.Collections.Generic.List<string>();
				foreach (string itemName in unusedItems)
				{
					if (MetaGame.Instance.TokensLeftForItem(itemName) <= min)
					{
						removeItems.Add(itemName);
					}
				}
				
				foreach (string itemName in removeItems)
				{
					unusedItems.Remove(itemName);
				}
				
				// select a random item to give
				
				if (unusedItems.Count > 0)
				{
					string itemName = unusedItems[UnityEngine.Random.Range(0, unusedItems.Count)];
					// Adjusts the total by the difference between the new item's tokens left and
					// the replaced item's.
					tokens += MetaGame.Instance.TokensLeftForItem(itemName) - MetaGame.Instance.TokensLeftForItem(minReward.itemToken);
					minReward.itemToken = itemName;
					unusedItems.Remove(itemName);
				}
			}
		}
	}

	void AssignItemTokens()
	{
		var rewardToAssign = new System.Collections.Generic.List<PackReward>();

		// add 1 item in each envelope
		foreach (PackReward reward in itemRewards)
		{
			// Every item envelope gets one token before the random distribution below.
			reward.itemTokenNum++;
			itemTokensToGive--;
			numItemTokensGiven++;

			rewardToAssign.Add(reward);
		}

		// Hands out one token at a time to a random reward. A reward leaves the candidates once it
		// holds every token its item still needs.
		while (itemTokensToGive > 0 && rewardToAssign.Count > 0)
		{
			// Only pick one in each iteration for better diversity
			PackReward reward = rewardToAssign[UnityEngine.Random.Range(0, rewardToAssign.Count)];
			
			if (reward.itemTokenNum >= MetaGame.Instance.TokensLeftForItem(reward.itemToken))
				rewardToAssign.Remove(reward);
			else
			{
				reward.itemTokenNum++;
				itemTokensToGive--;
				numItemTokensGiven++;
			}
		}
	}
	
	void AddItemReward(string itemName)
	{
		var reward = new PackReward();
		reward.itemToken = itemName;
		
		numEnvelopesLeft--;
		unusedItems.Remove(itemName);
		
		rewards.Add(reward);
		
		itemRewards.Add(reward);
	}
	
	int CharacterTokensLeft(string characterName)
	{
		var character = ConfigData.Instance.GetCharacterData(characterName);
		
		// Tokens left are the unlock cost minus tokens already earned. An unknown name makes
		// GetCharacterData return null, so this line throws.
		return character.numTokensToUnlock - MetaGame.Instance.GetCharacterSkill(characterName, "numTokens");
	}
}
