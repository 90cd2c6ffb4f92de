/*
 * Names each kind of replayable action by an implicit value from 0, so inserting a member
 * renumbers every later one.
 */
using System.Reflection.Emit;

//auto-generated on 2016-10-10 01:35:29


public enum ActionReplayType : int {
	MoveSingle, // = 0
	MoveMulti, // = 1
	AttackTile_GroundShot, // = 2
	LookAtUnitAfterCreation, // = 3
	BroadcastAlertToSentries, // = 4
	Hack, // = 5
	ExecuteAbility, // = 6
	AttackTile_DirectShot, // = 7
	Wait, // = 8
	SwitchToExo, // = 9
	DoSecondaryEveryTurnActions, // = 10
	PopupMessage, // = 11
	DoInitialAlertActions, // = 12
	ReduceCounters, // = 13
}
