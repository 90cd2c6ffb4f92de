/*
 * Post-processes the generated interior by rewriting cells of MapGrid with SetTile, guided by
 * TileMatches and the TileAdjacent* neighbour queries. Each method rescans the whole grid until a
 * pass changes nothing, so a rewrite that makes a neighbour qualify is picked up on the next pass.
 * Door placement turns one- and two-cell gaps between walls into DoorStub. The cleanup passes
 * revert stubs that do not sit between walls, fill dead-end halls and open up one-cell rooms. The
 * electricity passes turn floor-facing walls, then open floor away from walls, into ElectricFloor.
 */
using System;
using UnityEngine;

public partial class InteriorGenerator
{
	/// <summary>
	/// Places DoorStub tiles in narrow gaps of EmptyFloor squeezed between SolidWall cells.
	/// Single-cell gaps are handled first, so cells already turned into doors no longer count as
	/// EmptyFloor when the two-cell search runs.
	/// </summary>
	private void AddMissingDoors()
	{
		int changedThisPass = 0;
		ChunkScriptStampCell chunkScriptStampCell = null;
		// Counts passes of the single-cell loop, which is capped at 100 even if cells are still
		// changing.
		int passCount = 0;
		do
		{
			changedThisPass = 0;
			for (int i = 0; i < this.MapGrid.Count; i++)
			{
				chunkScriptStampCell = this.MapGrid[i];
				// First case: walls on both sides along x, floor at offset (0,1), and neither
				// diagonal (-1,1) nor (1,1) is floor. The cell is therefore the mouth of a
				// one-wide wall gap that opens onto a single floor cell.
				if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, -1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 0, 1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, -1, 1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, 1, 1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
				{
					this.SetTile(chunkScriptStampCell, InteriorGenerator.DoorStub, true);
					changedThisPass++;
				}
				else if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, -1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 0, -1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, -1, -1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, 1, -1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
				{
					// Same gap shape, but the opening faces offset (0,-1) and both diagonals on
					// that side must be non-floor.
					this.SetTile(chunkScriptStampCell, InteriorGenerator.DoorStub, true);
					changedThisPass++;
				}
				else if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, -1, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 0, 1, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 1, 0, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, 1, -1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, 1, 1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
				{
					// Rotated case: walls at (0,-1) and (0,1), floor at (1,0), and neither (1,-1)
					// nor (1,1) is floor.
					this.SetTile(chunkScriptStampCell, InteriorGenerator.DoorStub, true);
					changedThisPass++;
				}
				else if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, -1, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 0, 1, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, -1, 0, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, -1, -1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, -1, 1, false, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
				{
					// Mirror of the previous case, with the opening facing (-1,0).
					this.SetTile(chunkScriptStampCell, InteriorGenerator.DoorStub, true);
					changedThisPass++;
				}
			}
			// Once a stub is placed its cell is no longer EmptyFloor, so the same gap cannot match
			// again.
			passCount++;
		}
		while (changedThisPass > 0 && passCount < 100);
		// Second loop finds two-cell-wide gaps and puts a stub on both cells. Unlike the first
		// loop it has no pass cap and stops only when a full pass places nothing.
		do
		{
			changedThisPass = 0;
			for (int i = 0; i < this.MapGrid.Count; i++)
			{
				chunkScriptStampCell = this.MapGrid[i];
				// Horizontal pair: cells (0,0) and (1,0) are floor, with walls at (-1,0) and
				// (2,0). The row at y+1 is floor at x and x+1, but not at x-1 or x+2. For example,
				// with walls at x=4 and x=7 on row 10 and floor at x=5..6 on rows 10 and 11, both
				// (5,10) and (6,10) become stubs.
				if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, -1, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, 1, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, -1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 2, 0, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 0, 1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 1, 1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, -1, 1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, 2, 1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
				{
					this.SetTile(chunkScriptStampCell, InteriorGenerator.DoorStub, true);
					// The partner cell to the right is converted in the same step, so the pair is
					// never left as a half door.
					this.SetTile(chunkScriptStampCell, 1, 0, InteriorGenerator.DoorStub, true);
					changedThisPass++;
				}
				else if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, -1, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, 1, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, -1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 2, 0, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 0, -1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 1, -1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, -1, -1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, 2, -1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
				{
					// Same horizontal pair, but the room it opens onto lies at y-1.
					this.SetTile(chunkScriptStampCell, InteriorGenerator.DoorStub, true);
					this.SetTile(chunkScriptStampCell, 1, 0, InteriorGenerator.DoorStub, true);
					changedThisPass++;
				}
				else if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, -1, 0, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 1, 0, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, 1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, -1, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 0, 2, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 1, 1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, 1, -1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, 1, 2, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
				{
					// Vertical pair: walls at (0,-1) and (0,2), and the column at x+1 is floor at
					// y and y+1 but not at y-1 or y+2.
					this.SetTile(chunkScriptStampCell, InteriorGenerator.DoorStub, true);
					// The partner cell is the one at offset (0,1), not (1,0), because this gap
					// runs along y.
					this.SetTile(chunkScriptStampCell, 0, 1, InteriorGenerator.DoorStub, true);
					changedThisPass++;
				}
				else if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, -1, 0, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 1, 0, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, 1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, 0, -1, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, 0, 2, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && this.TileMatches(chunkScriptStampCell, -1, 0, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && this.TileMatches(chunkScriptStampCell, -1, 1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, -1, -1, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileMatches(chunkScriptStampCell, -1, 2, true, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
				{
					// Mirror of the vertical case, with the neighbouring column at x-1.
					this.SetTile(chunkScriptStampCell, InteriorGenerator.DoorStub, true);
					this.SetTile(chunkScriptStampCell, 0, 1, InteriorGenerator.DoorStub, true);
					changedThisPass++;
				}
			}
		}
		while (changedThisPass > 0);
	}
	/// <summary>
	/// Turns wall tiles that touch usable floor into ElectricFloor, except where they are next to
	/// doors, blockades or certain large fixtures.
	/// </summary>
	private void AddElectricityAlongWalls()
	{
		// Runs before the scan, so the grid is rescaled first and the wall cells tested below are
		// those of the scaled map.
		this.ScaleUpInteriorToHaveBuffer();
		int changedThisPass = 0;
		do
		{
			changedThisPass = 0;
			foreach (ChunkScriptStampCell chunkScriptStampCell in this.MapGrid)
			{
				// A cell qualifies if it is any wall variant, touches one of the floor-like tiles
				// on any of the six sides checked by TileAdjacentToOnAnyOfSixSides, and per
				// TileAdjacentTo touches no door, blockade, large loot container, ammo chest or
				// bay.
				if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.SolidWall, InteriorGenerator.WallBorder1, InteriorGenerator.WallBorder2, InteriorGenerator.WallBorder3 }) && this.TileAdjacentToOnAnyOfSixSides(chunkScriptStampCell, new ChunkScriptVariable[]
				{
					InteriorGenerator.EmptyFloor,
					InteriorGenerator.BotSpot,
					InteriorGenerator.BotSpotSpecial,
					InteriorGenerator.ExplosiveRune,
					InteriorGenerator.Mines,
					InteriorGenerator.DoorStub,
					InteriorGenerator.FlavorObject,
					InteriorGenerator.FuelTank,
					InteriorGenerator.SafeArea1,
					InteriorGenerator.SafeArea2,
					InteriorGenerator.SafeArea3,
					InteriorGenerator.SafeArea4,
					InteriorGenerator.SafeArea5,
					InteriorGenerator.SafeArea6,
					InteriorGenerator.SafeArea7,
					InteriorGenerator.SafeArea8,
					InteriorGenerator.SafeArea9,
					InteriorGenerator.SafeArea10
				}) && !this.TileAdjacentTo(chunkScriptStampCell, new ChunkScriptVariable[]
				{
					InteriorGenerator.DoorStub,
					InteriorGenerator.DoorAuto,
					InteriorGenerator.DoorBlast,
					InteriorGenerator.DoorGlass,
					InteriorGenerator.DoorLocked,
					InteriorGenerator.DoorNormal,
					InteriorGenerator.Blockade,
					InteriorGenerator.LootContainerLarge,
					InteriorGenerator.AmmoChest,
					InteriorGenerator.StealthGeneratorBay,
					InteriorGenerator.HullRepairBay
				}))
				{
					// ElectricFloor is in none of the wall lists, so a converted cell never
					// matches again. The loop ends once no wall cell qualifies.
					this.SetTile(chunkScriptStampCell, InteriorGenerator.ElectricFloor, true);
					changedThisPass++;
				}
			}
		}
		while (changedThisPass > 0);
	}
	/// <summary>
	/// Turns floor-like tiles that touch no wall variant into ElectricFloor, as long as they are
	/// not beside a door or blockade.
	/// </summary>
	private void AddElectricityAwayFromWalls()
	{
		int changedThisPass = 0;
		do
		{
			changedThisPass = 0;
			foreach (ChunkScriptStampCell chunkScriptStampCell in this.MapGrid)
			{
				// DoorStub appears both in the floor list and in the exclusion list. A stub cell
				// is therefore converted only when it touches no wall and TileAdjacentTo finds no
				// door or blockade around it. Unlike the wall pass, loot containers, ammo chests
				// and bays do not block conversion here.
				if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[]
				{
					InteriorGenerator.EmptyFloor,
					InteriorGenerator.BotSpot,
					InteriorGenerator.BotSpotSpecial,
					InteriorGenerator.ExplosiveRune,
					InteriorGenerator.Mines,
					InteriorGenerator.DoorStub,
					InteriorGenerator.FlavorObject,
					InteriorGenerator.FuelTank,
					InteriorGenerator.SafeArea1,
					InteriorGenerator.SafeArea2,
					InteriorGenerator.SafeArea3,
					InteriorGenerator.SafeArea4,
					InteriorGenerator.SafeArea5,
					InteriorGenerator.SafeArea6,
					InteriorGenerator.SafeArea7,
					InteriorGenerator.SafeArea8,
					InteriorGenerator.SafeArea9,
					InteriorGenerator.SafeArea10
				}) && !this.TileAdjacentToOnAnyOfSixSides(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.SolidWall, InteriorGenerator.WallBorder1, InteriorGenerator.WallBorder2, InteriorGenerator.WallBorder3 }) && !this.TileAdjacentTo(chunkScriptStampCell, new ChunkScriptVariable[]
				{
					InteriorGenerator.DoorStub,
					InteriorGenerator.DoorAuto,
					InteriorGenerator.DoorBlast,
					InteriorGenerator.DoorGlass,
					InteriorGenerator.DoorLocked,
					InteriorGenerator.DoorNormal,
					InteriorGenerator.Blockade
				}))
				{
					// ElectricFloor is neither a wall nor a door, so converting one cell never
					// changes whether its neighbours qualify.
					this.SetTile(chunkScriptStampCell, InteriorGenerator.ElectricFloor, true);
					changedThisPass++;
				}
			}
		}
		while (changedThisPass > 0);
	}
	/// <summary>
	/// Fills dead ends back with wall, working until no floor or stub cell is left enclosed by
	/// SolidWall on three sides.
	/// </summary>
	private void ClearDeadEndSmallHalls()
	{
		int changedThisPass = 0;
		do
		{
			changedThisPass = 0;
			foreach (ChunkScriptStampCell chunkScriptStampCell in this.MapGrid)
			{
				// Both EmptyFloor and DoorStub count as corridor, so a stub at the end of a dead
				// end is filled along with the floor.
				if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[]
				{
					InteriorGenerator.EmptyFloor,
					InteriorGenerator.DoorStub
				}) && this.TileAdjacentToOnThreeSides(chunkScriptStampCell, true, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }))
				{
					// Filling the end cell can leave the previous cell walled on three sides, so
					// repeated passes eat a dead-end corridor back to the first junction. For
					// example, a three-cell spur takes up to three passes, fewer if the scan order
					// reaches the cells end first.
					this.SetTile(chunkScriptStampCell, InteriorGenerator.SolidWall, true);
					changedThisPass++;
				}
			}
		}
		while (changedThisPass > 0);
	}
	/// <summary>
	/// Reverts DoorStub cells that do not sit in a wall gap back to EmptyFloor.
	/// </summary>
	private void ClearOrphanDoors()
	{
		int changedThisPass = 0;
		do
		{
			changedThisPass = 0;
			foreach (ChunkScriptStampCell stampCell in this.MapGrid)
			{
				// A stub is cleared when three of its sides are floor or electric floor, or when
				// it has a wall on its left but not on its right, or a wall above but not below.
				if (this.TileMatches(stampCell, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }) && (this.TileAdjacentToOnThreeSides(stampCell, true, new ChunkScriptVariable[]
				{
					InteriorGenerator.EmptyFloor,
					InteriorGenerator.ElectricFloor
				}) || (this.TileMatches(stampCell.CellToLeft, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && !this.TileMatches(stampCell.CellToRight, new ChunkScriptVariable[] { InteriorGenerator.SolidWall })) || (this.TileMatches(stampCell.CellAbove, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }) && !this.TileMatches(stampCell.CellBelow, new ChunkScriptVariable[] { InteriorGenerator.SolidWall }))))
				{
					// The reverted cell becomes plain floor, which can make a neighbouring stub
					// meet the three-floor-sides test on the next pass.
					this.SetTile(stampCell, InteriorGenerator.EmptyFloor, true);
					changedThisPass++;
				}
			}
		}
		while (changedThisPass > 0);
	}
	/// <summary>
	/// Clears DoorStub cells boxed in on three sides by any mix of SolidWall and other stubs, such
	/// as a stub stacked directly behind another.
	/// </summary>
	private void ClearDoubleDoors()
	{
		int changedThisPass = 0;
		do
		{
			changedThisPass = 0;
			foreach (ChunkScriptStampCell chunkScriptStampCell in this.MapGrid)
			{
				// Stubs count toward the three sides, so in a run of stubs the end ones are
				// cleared first. Their neighbours are then re-checked on later passes.
				if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }) && this.TileAdjacentToOnThreeSides(chunkScriptStampCell, true, new ChunkScriptVariable[]
				{
					InteriorGenerator.SolidWall,
					InteriorGenerator.DoorStub
				}))
				{
					// Reverts the stub to floor. The freed cell no longer counts toward its
					// neighbours' three sides.
					this.SetTile(chunkScriptStampCell, InteriorGenerator.EmptyFloor, true);
					changedThisPass++;
				}
			}
		}
		while (changedThisPass > 0);
	}
	/// <summary>
	/// Opens one-cell rooms: an EmptyFloor cell with no EmptyFloor neighbour has each DoorStub
	/// around it turned into floor. This joins the cell to the space beyond that doorway.
	/// </summary>
	private void ClearTinyTinyRooms(MersenneTwister MapRandom)
	{
		int changedThisPass = 0;
		int i;
		do
		{
			changedThisPass = 0;
			// A fresh coin flip on each pass picks a forward or backward scan of MapGrid. With the
			// same MapRandom state the result repeats, but the order in which rooms get opened
			// varies between passes.
			if (MapRandom.NextBool())
			{
				i = 0;
				while (i < this.MapGrid.Count)
				{
					ChunkScriptStampCell chunkScriptStampCell = this.MapGrid[i];
					// TileAdjacentTo must find no EmptyFloor around the cell, so only isolated
					// single floor cells trigger the door removal.
					if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileAdjacentTo(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
					{
						if (this.TileMatches(chunkScriptStampCell.CellAbove, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }))
						{
							// After this conversion the cell has an EmptyFloor neighbour and will
							// not match again.
							this.SetTile(chunkScriptStampCell.CellAbove, InteriorGenerator.EmptyFloor, true);
							changedThisPass++;
						}
						if (this.TileMatches(chunkScriptStampCell.CellBelow, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }))
						{
							this.SetTile(chunkScriptStampCell.CellBelow, InteriorGenerator.EmptyFloor, true);
							changedThisPass++;
						}
						if (this.TileMatches(chunkScriptStampCell.CellToLeft, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }))
						{
							this.SetTile(chunkScriptStampCell.CellToLeft, InteriorGenerator.EmptyFloor, true);
							changedThisPass++;
						}
						if (this.TileMatches(chunkScriptStampCell.CellToRight, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }))
						{
							this.SetTile(chunkScriptStampCell.CellToRight, InteriorGenerator.EmptyFloor, true);
							changedThisPass++;
						}
						// The count covers the whole pass, not just this cell. Once more than six
						// stubs have been cleared (seven or more), the scan stops early and the
						// outer loop starts a new pass in a freshly chosen direction.
						if (changedThisPass > 6)
						{
							break;
						}
					}
					i++;
				}
			}
			else
			{
				// The backward scan repeats the same tests from the last index down to 0, with the
				// same early stop after more than six changes.
				i = this.MapGrid.Count - 1;
				while (i >= 0)
				{
					ChunkScriptStampCell chunkScriptStampCell = this.MapGrid[i];
					if (this.TileMatches(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }) && !this.TileAdjacentTo(chunkScriptStampCell, new ChunkScriptVariable[] { InteriorGenerator.EmptyFloor }))
					{
						if (this.TileMatches(chunkScriptStampCell.CellAbove, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }))
						{
							this.SetTile(chunkScriptStampCell.CellAbove, InteriorGenerator.EmptyFloor, true);
							changedThisPass++;
						}
						if (this.TileMatches(chunkScriptStampCell.CellBelow, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }))
						{
							this.SetTile(chunkScriptStampCell.CellBelow, InteriorGenerator.EmptyFloor, true);
							changedThisPass++;
						}
						if (this.TileMatches(chunkScriptStampCell.CellToLeft, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }))
						{
							this.SetTile(chunkScriptStampCell.CellToLeft, InteriorGenerator.EmptyFloor, true);
							changedThisPass++;
						}
						if (this.TileMatches(chunkScriptStampCell.CellToRight, new ChunkScriptVariable[] { InteriorGenerator.DoorStub }))
						{
							this.SetTile(chunkScriptStampCell.CellToRight, InteriorGenerator.EmptyFloor, true);
							changedThisPass++;
						}
						if (changedThisPass > 6)
						{
							break;
						}
					}
					i--;
				}
			}
		}
		while (changedThisPass > 0);
	}
}
