/*
 * Commanders are numbered 1 to 6, with None at 0 and Length at 7.
 */
using System.Reflection.Emit;

//auto-generated on 2017-01-20 22:28:52


public enum CommanderType : int {
	None, // = 0
	Axis, // = 1
	Emma, // = 2
	Meg, // = 3
	Tuck, // = 4
	Genji, // = 5
	Rey, // = 6
	Length, // = 7
}
