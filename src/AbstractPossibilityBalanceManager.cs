/*
 * Draws a number from 1 to 10 with weights that start at configured values and grow toward
 * configured caps, so the odds shift as play goes on. Subclasses call Init to copy the three
 * inspector value sets into arrays, then call Increment whenever progress should move the weights,
 * and GetNextValue draws from the current weights. Array index i holds the weight for the value i
 * + 1.
 */
using UnityEngine;
using System;

/// <summary>
/// Manager that handles "balanced" randomness.
/// This means, it's not 10% chance for X. Instead it's something like 25% at the beginning, 10% mid level and 5% at high level
/// </summary>
public abstract class AbstractPossibilityBalanceManager : SbAbstractManager {

	protected int[] currentPossibilities;
	protected int[] maxPossibilities;
	protected int[] increments;
    /// <summary>
    /// Init and Increment assign the live weight array itself here, not a copy, so the inspector
    /// shows the current weights.
    /// </summary>
    public int[] currentPossibilitiesForDebug = new int[10];

    [Serializable]
	public class PossibilityValues {
		public int One = 1;
		public int Two = 1;
		public int Three = 1;
		public int Four = 1;
		public int Five = 0;
		public int Six = 0;
		public int Seven = 0;
		public int Eight = 0;
		public int Nine = 0;
		public int Ten = 0;
	}

	public PossibilityValues maxValues = new PossibilityValues();
	public PossibilityValues startValues = new PossibilityValues();
	public PossibilityValues incrementValues = new PossibilityValues();

	protected void Init() {
		currentPossibilities = new int[]{
				startValues.One, startValues.Two, startValues.Three, startValues.Four, startValues.Five,
				startValues.Six, startValues.Seven, startValues.Eight, startValues.Nine, startValues.Ten
			};

		maxPossibilities = new int[]{
				maxValues.One, maxValues.Two, maxValues.Three, maxValues.Four, maxValues.Five,
				maxValues.Six, maxValues.Seven, maxValues.Eight, maxValues.Nine, maxValues.Ten
			};

		increments = new int[]{
				incrementValues.One, incrementValues.Two, incrementValues.Three, incrementValues.Four, incrementValues.Five,
				incrementValues.Six, incrementValues.Seven, incrementValues.Eight, incrementValues.Nine, incrementValues.Ten
			};

        currentPossibilitiesForDebug = currentPossibilities;
	}

	/// <summary>
	/// Raises only the first weight still below its cap, by that slot's increment and clamped to
	/// the cap, then stops; later slots start growing once earlier ones are full. Example: caps
	/// [3,2], increments [2,1] and weights [1,1] give [3,1] after one call and [3,2] after the
	/// next.
	/// </summary>
	protected void Increment() {
		for (int i = 0; i < 10; i++) {
			if (currentPossibilities[i] < maxPossibilities[i]) {
				currentPossibilities[i] += increments[i];
				if (currentPossibilities[i] > maxPossibilities[i])
					currentPossibilities[i] = maxPossibilities[i];
				break;
			}
		}

        currentPossibilitiesForDebug = currentPossibilities;
    }

	/// <summary>
	/// Init must have run and at least one weight must be positive.
	/// </summary>
	public int GetNextValue() {
		int maxValue = 0;
		for (int i = 0; i < currentPossibilities.Length; i++) {
			maxValue += currentPossibilities[i];
		}

		// Draws from 0 up to but not including the sum, then subtracts weights in order until the
		// remainder goes negative. Example: weights [1,1,2,0,...] sum to 4; a draw of 2 becomes 1,
		// then 0, then -2 at index 2, so 3 is returned, and 3 wins for draws 2 and 3, half the
		// time.
		int random = UnityEngine.Random.Range(0, maxValue);
		int currentPossibility = -1;
		while (random >= 0) {
			currentPossibility++;
			random -= currentPossibilities[currentPossibility];
		}

		return currentPossibility + 1;
	}
}
