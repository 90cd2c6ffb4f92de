/*
 * Casual is 4, after Expert, unlike the Casual-first achievement tiers.
 */
using System.Reflection.Emit;

//auto-generated on 2016-09-17 01:45:53


public enum GeneralDifficulty : int {
	Easy, // = 0
	Medium, // = 1
	Hard, // = 2
	Expert, // = 3
	Casual, // = 4
	Misery, // = 5
	Length, // = 6
}
