/*
 * Weighted random index picker: Generate asks a callback for each item's integer weight,
 * PickRandom returns an index with probability proportional to its weight, and RemoveItem drops an
 * item while keeping the total in step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RandomWithBias {
	
	private int totalBias = 0;
	
	private List<int> biasList;
	
	public void Generate(int numItems, Func<int, int> callback) {
		totalBias = 0;
		biasList = new List<int>();
		
		for (int i = 0; i < numItems; ++i) {
			int bias = callback(i);
			totalBias += bias;
			biasList.Add(bias);
		}
	}
	
	public int PickRandom() {
		// Example with weights [1, 3]: val is 0 to 3; 0 returns 0 and 1 to 3 return 1. When the
		// total is 0, the result is -1.
		int val = UnityEngine.Random.Range(0, totalBias);
		
		int sum = 0;
		for (int i = 0; i < biasList.Count; ++i) {
			sum += biasList[i];
			if (sum > val) {
				return i;
			}
		}
		
		return -1;
	}
	
	public void RemoveItem(int index) {
		// Removing shifts later indices down by one, so indices picked earlier no longer match the
		// callback's numbering.
		totalBias -= biasList[index];
		biasList.RemoveAt(index);
	}
}
