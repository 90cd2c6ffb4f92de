/*
 * Exo is 1; Length, 6, counts None plus five categories.
 */
using System.Reflection.Emit;

//auto-generated on 2016-08-18 22:17:28


public enum GameEntityCategory : int {
	None, // = 0
	Exo, // = 1
	NormalEnemy, // = 2
	SpecialSeedingEnemy, // = 3
	BossEnemy, // = 4
	Other, // = 5
	Length, // = 6
}
