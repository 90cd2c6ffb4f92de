/*
 * Builds fixed sets of character-grid templates, each a string array passed row by row to the
 * RoomTemplate constructor, and returns them as lists for the rest of InteriorGenerator to draw
 * from. Every getter follows the same three steps: empty its own list field, add its hand-written
 * grids, then append repeats so each grid occurs 1 + TimesToCopy times. The returned list is the
 * field itself, not a new list, so calling the same getter again clears and refills a list that
 * earlier callers may still hold. Each getter touches only its own field, so they can be called in
 * any order.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class InteriorGenerator {

	/// <summary>
	/// Every grid here has a two-cell-thick border of 'F' around an area of ',' cells, in nine
	/// sizes and shapes. With the default TimesToCopy of 0, the list holds exactly those nine
	/// entries.
	/// </summary>
	private List<RoomTemplate> GetClosedTemplates( int TimesToCopy = 0 ) {
		// Clearing keeps entries from an earlier call from piling up; the Count check only skips
		// Clear when the list is already empty.
		if(templates_Closed.Count > 0) templates_Closed.Clear();

		// 10 columns by 8 rows, with a 6 by 4 block of ',' inside. The next entry is identical, so
		// this shape fills two of the nine slots before any copying.
		templates_Closed.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FF,,,,,,FF",
																"FF,,,,,,FF",
																"FF,,,,,,FF",
																"FF,,,,,,FF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
		}));

		templates_Closed.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FF,,,,,,FF",
																"FF,,,,,,FF",
																"FF,,,,,,FF",
																"FF,,,,,,FF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
		}));

		// 12 by 8 with an 8 by 4 inner area.
		templates_Closed.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FF,,,,,,,,FF",
																"FF,,,,,,,,FF",
																"FF,,,,,,,,FF",
																"FF,,,,,,,,FF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
		}));

		// 12 by 10 with an 8 by 6 inner area.
		templates_Closed.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FF,,,,,,,,FF",
																"FF,,,,,,,,FF",
																"FF,,,,,,,,FF",
																"FF,,,,,,,,FF",
																"FF,,,,,,,,FF",
																"FF,,,,,,,,FF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
		}));

		// 14 by 12 with a 10 by 8 inner area.
		templates_Closed.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
		}));

		// Same width as the previous grid but shorter: 14 by 8 with a 10 by 4 inner area.
		templates_Closed.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
		}));

		// Narrow and tall: 9 by 12 with a 5 by 8 inner area.
		templates_Closed.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFF",
																"FFFFFFFFF",
																"FF,,,,,FF",
																"FF,,,,,FF",
																"FF,,,,,FF",
																"FF,,,,,FF",
																"FF,,,,,FF",
																"FF,,,,,FF",
																"FF,,,,,FF",
																"FF,,,,,FF",
																"FFFFFFFFF",
																"FFFFFFFFF",
		}));

		// Not a rectangle. The third, fourth, ninth and tenth rows open only five ',' cells on the
		// left, while the four rows between them open ten, so the ',' area widens into a band
		// through the middle.
		templates_Closed.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FF,,,,,FFFFFFF",
																"FF,,,,,FFFFFFF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,,,,,,FF",
																"FF,,,,,FFFFFFF",
																"FF,,,,,FFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
		}));

		// Same outline as the previous grid, stretched to 19 columns: the middle band now spans 15
		// ',' cells, while the upper and lower arms stay 5 wide.
		templates_Closed.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FF,,,,,FFFFFFFFFFFF",
																"FF,,,,,FFFFFFFFFFFF",
																"FF,,,,,,,,,,,,,,,FF",
																"FF,,,,,,,,,,,,,,,FF",
																"FF,,,,,,,,,,,,,,,FF",
																"FF,,,,,,,,,,,,,,,FF",
																"FF,,,,,FFFFFFFFFFFF",
																"FF,,,,,FFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
		}));

		// i starts at the last original index and walks down, so entries appended inside the loop
		// sit past i and are never revisited. Example: 9 grids with TimesToCopy 2 give 9 + 9 × 2 =
		// 27 entries. The appended block begins with two of the last grid (index 8) and ends with
		// two of the first. A zero or negative TimesToCopy skips the inner loop and leaves the
		// list as built.
		for (int i = templates_Closed.Count - 1; i >= 0; i--) {
			for (int j = 0; j < TimesToCopy; j++) {
				templates_Closed.Add(templates_Closed[i]);
			}
		}
		// This is the shared field, so the next call to this method clears and refills the very
		// list handed out here.
		return templates_Closed;
	}

	/// <summary>
	/// Solid 'F' grids with no ',' cells, nine of them. From the fourth entry on, each size matches
	/// the closed grid at the same position. The first three are shorter than their closed
	/// counterparts: 10 by 6, 10 by 7 and 12 by 7, against 10 by 8, 10 by 8 and 12 by 8.
	/// </summary>
	private List<RoomTemplate> GetBlockedTemplates( int TimesToCopy = 0 ) {
		if(templates_Blocked.Count > 0) templates_Blocked.Clear();

		templates_Blocked.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
		}));

		templates_Blocked.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
																"FFFFFFFFFF",
		}));

		templates_Blocked.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
		}));

		templates_Blocked.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
																"FFFFFFFFFFFF",
		}));

		templates_Blocked.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
		}));

		templates_Blocked.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
		}));

		templates_Blocked.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
																"FFFFFFFFF",
		}));

		templates_Blocked.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFF",
		}));

		templates_Blocked.Add(new RoomTemplate(new string[]{ 	"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
																"FFFFFFFFFFFFFFFFFFF",
		}));

		// Same copying as for the closed grids: 9 grids become 9 × (1 + TimesToCopy) entries, with
		// the copies grouped in reverse build order.
		for (int i = templates_Blocked.Count - 1; i >= 0; i--) {
			for (int j = 0; j < TimesToCopy; j++) {
				templates_Blocked.Add(templates_Blocked[i]);
			}
		}
		// Returns the shared field, which the next call to this method clears and refills.
		return templates_Blocked;
	}

	/// <summary>
	/// Single-column strips of 'B' that are 1, 2, 4 and 6 rows tall. Unlike the two getters above,
	/// TimesToCopy has no default, so every caller must pass it.
	/// </summary>
	private List<RoomTemplate> GetBlockadesTall( int TimesToCopy ) {
		if(templates_BlocadesTall.Count > 0) templates_BlocadesTall.Clear();

		templates_BlocadesTall.Add(new RoomTemplate(new string[]{ 	"B" }));
		templates_BlocadesTall.Add(new RoomTemplate(new string[]{ 	"B",
																"B" }));
		templates_BlocadesTall.Add(new RoomTemplate(new string[]{ 	"B",
																"B",
																"B",
																"B" }));
		templates_BlocadesTall.Add(new RoomTemplate(new string[]{ 	"B",
																"B",
																"B",
																"B",
																"B",
																"B" }));
		// Four entries, so TimesToCopy 3 gives 4 + 12 = 16, and the copies of the six-row strip
		// are appended first.
		for (int i = templates_BlocadesTall.Count - 1; i >= 0; i--) {
			for (int j = 0; j < TimesToCopy; j++) {
				templates_BlocadesTall.Add(templates_BlocadesTall[i]);
			}
		}
		return templates_BlocadesTall;
	}


	/// <summary>
	/// The horizontal counterpart of GetBlockadesTall: one-row strips of 'B' that are 1, 2, 4 and 6
	/// cells wide, in the same order and with the same required TimesToCopy.
	/// </summary>
	private List<RoomTemplate> GetBlockadesWide( int TimesToCopy ) {
		if(templates_BlocadesWide.Count > 0) templates_BlocadesWide.Clear();

		templates_BlocadesWide.Add(new RoomTemplate(new string[]{	"B" }));
		templates_BlocadesWide.Add(new RoomTemplate(new string[]{	"BB" }));
		templates_BlocadesWide.Add(new RoomTemplate(new string[]{	"BBBB" }));
		templates_BlocadesWide.Add(new RoomTemplate(new string[]{	"BBBBBB" }));

		// Four entries become 4 × (1 + TimesToCopy), with the copies of the widest strip appended
		// first.
		for (int i = templates_BlocadesWide.Count - 1; i >= 0; i--) {
			for (int j = 0; j < TimesToCopy; j++) {
				templates_BlocadesWide.Add(templates_BlocadesWide[i]);
			}
		}
		return templates_BlocadesWide;
	}



	/// <summary>
	/// Sixteen patterns of 'Q' cells with ',' gaps, ranging from a single cell to a 5 by 5 grid
	/// holding six 'Q' cells.
	/// </summary>
	private List<RoomTemplate> GetBotPlacement( int TimesToCopy ) {
		if(templates_BotPlacement.Count > 0) templates_BotPlacement.Clear();

		// Within each pattern, every row has the same length; for example, "Q,Q,Q," and ",Q,Q,Q"
		// in the next entry are both six cells wide, with the 'Q' cells shifted by one.
		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q,Q,Q,"}));

		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q,Q,Q,",
																		",Q,Q,Q"}));

		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q",
																		"Q",
																		"Q"}));

		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q",
																		",",
																		"Q",
																		",",
																		"Q"}));

		// 'Q' sits only in the corner columns of the first, third and fifth rows, giving six cells
		// spread over a 5 by 5 area.
		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q,,,Q",
																		",,,,,",
																		"Q,,,Q",
																		",,,,,",
																		"Q,,,Q"}));

		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q,,Q",
																		",,,,",
																		"Q,,Q"}));


		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q,Q",
																		",Q,",
																		"Q,Q"}));

		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"QQQ",
																		",,,",
																		"QQQ"}));

		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q,,,Q"}));

		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q,Q"}));
		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"QQ"}));
		// This single-"Q" entry is added four times in all (here and in the next three single-cell
		// entries). Before copying, a lone cell therefore fills 4 of the 16 slots, and with
		// TimesToCopy n it fills 4 × (1 + n).
		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q"}));

		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q"}));
		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q"}));

		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q"}));
		// This two-cell column is the last entry, so its copies are the first ones the loop below
		// appends.
		templates_BotPlacement.Add(new RoomTemplate(new string[]{		"Q",
																		"Q"}));

		// Sixteen entries become 16 × (1 + TimesToCopy).
		for (int i = templates_BotPlacement.Count - 1; i >= 0; i--) {
			for (int j = 0; j < TimesToCopy; j++) {
				templates_BotPlacement.Add(templates_BotPlacement[i]);
			}
		}
		return templates_BotPlacement;
	}



	/// <summary>
	/// Eight patterns of 'R' cells: staggered rows, a 5 by 5 lattice, corner and diagonal
	/// arrangements, and six-cell straight lines in both directions.
	/// </summary>
	private List<RoomTemplate> GetExplosiveRunePatterns( int TimesToCopy ) {
		if(templates_ExplosiveRunePatterns.Count > 0) templates_ExplosiveRunePatterns.Clear();

		templates_ExplosiveRunePatterns.Add(new RoomTemplate(new string[]{		"R,R,R,"}));

		templates_ExplosiveRunePatterns.Add(new RoomTemplate(new string[]{		"R,R,R,",
																				",R,R,R"}));

		// Full 'R' rows alternate with rows that have 'R' only at both ends, leaving two
		// three-cell ',' gaps inside the 5 by 5 grid.
		templates_ExplosiveRunePatterns.Add(new RoomTemplate(new string[]{		"RRRRR",
																				"R,,,R",
																				"RRRRR",
																				"R,,,R",
																				"RRRRR"}));

		templates_ExplosiveRunePatterns.Add(new RoomTemplate(new string[]{		"R,,R",
																				",,,,",
																				"R,,R"}));


		templates_ExplosiveRunePatterns.Add(new RoomTemplate(new string[]{		"R,R",
																				",R,",
																				"R,R"}));

		// Nine 'R' cells lie on both diagonals of a 5 by 5 grid and meet at the centre.
		templates_ExplosiveRunePatterns.Add(new RoomTemplate(new string[]{		"R,,,R",
																				",R,R,",
																				",,R,,",
																				",R,R,",
																				"R,,,R"}));

		templates_ExplosiveRunePatterns.Add(new RoomTemplate(new string[]{		"RRRRRR"}));

		templates_ExplosiveRunePatterns.Add(new RoomTemplate(new string[]{		"R",
																				"R",
																				"R",
																				"R",
																				"R",
																				"R"}));

		// Eight entries become 8 × (1 + TimesToCopy); the vertical six-cell line is repeated
		// first.
		for (int i = templates_ExplosiveRunePatterns.Count - 1; i >= 0; i--) {
			for (int j = 0; j < TimesToCopy; j++) {
				templates_ExplosiveRunePatterns.Add(templates_ExplosiveRunePatterns[i]);
			}
		}
		return templates_ExplosiveRunePatterns;
	}

	/// <summary>
	/// Eight patterns of 'L' cells. The first six match the first, second and fifth through eighth
	/// bot placement patterns, with 'L' in place of 'Q'; the last two appear only here.
	/// </summary>
	private List<RoomTemplate> GetFlavorObjectPatterns( int TimesToCopy ) {
		if(templates_FlavorObjectPatterns.Count > 0) templates_FlavorObjectPatterns.Clear();

		templates_FlavorObjectPatterns.Add(new RoomTemplate(new string[]{		"L,L,L,"}));

		templates_FlavorObjectPatterns.Add(new RoomTemplate(new string[]{		"L,L,L,",
																				",L,L,L"}));

		templates_FlavorObjectPatterns.Add(new RoomTemplate(new string[]{		"L,,,L",
																				",,,,,",
																				"L,,,L",
																				",,,,,",
																				"L,,,L"}));

		templates_FlavorObjectPatterns.Add(new RoomTemplate(new string[]{		"L,,L",
																				",,,,",
																				"L,,L"}));


		templates_FlavorObjectPatterns.Add(new RoomTemplate(new string[]{		"L,L",
																				",L,",
																				"L,L"}));

		templates_FlavorObjectPatterns.Add(new RoomTemplate(new string[]{		"LLL",
																				",,,",
																				"LLL"}));

		// Two full four-cell 'L' rows around a middle row in which only the two centre cells are
		// set.
		templates_FlavorObjectPatterns.Add(new RoomTemplate(new string[]{		"LLLL",
																				",LL,",
																				"LLLL"}));

		// The four corner cells of a 4 by 4 grid plus a 2 by 2 block in its centre.
		templates_FlavorObjectPatterns.Add(new RoomTemplate(new string[]{		"L,,L",
																				",LL,",
																				",LL,",
																				"L,,L"}));

		// Eight entries become 8 × (1 + TimesToCopy), with the copies of the last pattern appended
		// first.
		for (int i = templates_FlavorObjectPatterns.Count - 1; i >= 0; i--) {
			for (int j = 0; j < TimesToCopy; j++) {
				templates_FlavorObjectPatterns.Add(templates_FlavorObjectPatterns[i]);
			}
		}
		return templates_FlavorObjectPatterns;
	}

	/// <summary>
	/// Four grids in which the ',' cells form a band along the top and another along the bottom.
	/// From each band, passages on the left and right narrow diagonally toward the middle rows,
	/// where a solid two-column 'F' strip runs between the two sides.
	/// </summary>
	private List<RoomTemplate> GetXTemplates( int TimesToCopy = 0 ) {
		if(templates_X.Count > 0) templates_X.Clear();

		// 17 wide by 12 tall, with two border columns on the left and one on the right. At its
		// narrowest row, a single ',' cell is open on each side of the centre strip.
		templates_X.Add(new RoomTemplate(new string[]{
																"FFFFFFFFFFFFFFFFF",
																"FF,,,,,,,,,,,,,,F",
																"FF,,,,,,,,,,,,,,F",
																"FFF,,,FFFFFF,,,FF",
																"FFFFF,,,FF,,,FFFF",
																"FFFFFFF,FF,FFFFFF",
																"FFFFF,,,FF,,,FFFF",
																"FFF,,,FFFFFF,,,FF",
																"FFF,,,FFFFFF,,,FF",
																"FF,,,,,,,,,,,,,,F",
																"FF,,,,,,,,,,,,,,F",
																"FFFFFFFFFFFFFFFFF",
		}));

		// 18 by 18, with a three-column border on the right. Each step of the narrowing passages
		// spans two rows, so the narrowest point is two rows with a single ',' cell on each side.
		templates_X.Add(new RoomTemplate(new string[]{
																"FFFFFFFFFFFFFFFFFF",
																"F,,,,,,,,,,,,,,FFF",
																"F,,,,,,,,,,,,,,FFF",
																"F,,,,,,,,,,,,,,FFF",
																"FF,,,FFFFFF,,,FFFF",
																"FF,,,FFFFFF,,,FFFF",
																"FFFF,,,FF,,,FFFFFF",
																"FFFF,,,FF,,,FFFFFF",
																"FFFFFF,FF,FFFFFFFF",
																"FFFFFF,FF,FFFFFFFF",
																"FFFF,,,FF,,,FFFFFF",
																"FFFF,,,FF,,,FFFFFF",
																"FF,,,FFFFFF,,,FFFF",
																"FF,,,FFFFFF,,,FFFF",
																"F,,,,,,,,,,,,,,FFF",
																"F,,,,,,,,,,,,,,FFF",
																"F,,,,,,,,,,,,,,FFF",
																"FFFFFFFFFFFFFFFFFF",
		}));
		// 16 by 18, with one-cell borders on both sides. It matches the previous grid in layout
		// otherwise, except that its two narrowest rows open two ',' cells on each side.
		templates_X.Add(new RoomTemplate(new string[]{
																"FFFFFFFFFFFFFFFF",
																"F,,,,,,,,,,,,,,F",
																"F,,,,,,,,,,,,,,F",
																"F,,,,,,,,,,,,,,F",
																"FF,,,FFFFFF,,,FF",
																"FF,,,FFFFFF,,,FF",
																"FFFF,,,FF,,,FFFF",
																"FFFF,,,FF,,,FFFF",
																"FFFFF,,FF,,FFFFF",
																"FFFFF,,FF,,FFFFF",
																"FFFF,,,FF,,,FFFF",
																"FFFF,,,FF,,,FFFF",
																"FF,,,FFFFFF,,,FF",
																"FF,,,FFFFFF,,,FF",
																"F,,,,,,,,,,,,,,F",
																"F,,,,,,,,,,,,,,F",
																"F,,,,,,,,,,,,,,F",
																"FFFFFFFFFFFFFFFF",
		}));
		// Identical to the previous grid except for the two middle rows, which open four ',' cells
		// on each side of the strip instead of two.
		templates_X.Add(new RoomTemplate(new string[]{
																"FFFFFFFFFFFFFFFF",
																"F,,,,,,,,,,,,,,F",
																"F,,,,,,,,,,,,,,F",
																"F,,,,,,,,,,,,,,F",
																"FF,,,FFFFFF,,,FF",
																"FF,,,FFFFFF,,,FF",
																"FFFF,,,FF,,,FFFF",
																"FFFF,,,FF,,,FFFF",
																"FFF,,,,FF,,,,FFF",
																"FFF,,,,FF,,,,FFF",
																"FFFF,,,FF,,,FFFF",
																"FFFF,,,FF,,,FFFF",
																"FF,,,FFFFFF,,,FF",
																"FF,,,FFFFFF,,,FF",
																"F,,,,,,,,,,,,,,F",
																"F,,,,,,,,,,,,,,F",
																"F,,,,,,,,,,,,,,F",
																"FFFFFFFFFFFFFFFF",
		}));

		// Four grids become 4 × (1 + TimesToCopy) entries, with the copies grouped in reverse
		// build order.
		for (int i = templates_X.Count - 1; i >= 0; i--) {
			for (int j = 0; j < TimesToCopy; j++) {
				templates_X.Add(templates_X[i]);
			}
		}
		// Returns the shared field, which the next call to this method clears and refills.
		return templates_X;
	}
}
