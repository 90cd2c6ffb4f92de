/*
 * Tunes bot-spot counts by difficulty, clears the map grid's neighbour links and lists, and
 * reshapes the tile grid by drawing wall lines and cutting floor passages. MarkAllTileTypes and
 * ClearAllMarkedTileTypesAndSetAnyChangedToVariable work as a pair around an edit, with
 * WorkingVariable holding the snapshot between them. The two passage cutters share one loop.
 * SetContiguousTilesIntoGroups fills CellsByGroup with the connected EmptyFloor regions, one wall
 * run is turned into floor, and the grouping is redone until one region remains or the round
 * limits stop it. FindNextUnusedCellInGroup and each cell's WorkingBool flag track which cells the
 * straight cutter has already tried.
 */
using System;
using System.Collections.Generic;

public partial class InteriorGenerator
{
	/// <summary>
	/// Medium, Hard and Expert all read the Medium arguments, and any other difficulty reads the
	/// Easy ones. Each chosen value is cut to 75 percent.
	/// </summary>
	public void SetBotSpots(int BotSpotsEasy, int MaximumAddedEasy, int TotalEasy, string Spacer1, int BotSpotsMedium, int MaximumAddedMedium, int TotalMedium, string Spacer2, int BotSpotsHard, int MaximumAddedHard, int TotalHard, string Spacer3, int BotSpotsExpert, int MaximumAddedExpert, int TotalExpert)
	{
		switch (CurrentDifficulty)
		{
		case GeneralDifficulty.Medium:
		case GeneralDifficulty.Hard:
		case GeneralDifficulty.Expert:
			// Multiplying before dividing keeps the integer result, so 10 becomes 750 / 100 = 7.
			// Writing 75 / 100 first would give 0.
			NumberOfBotSpotsPriorToDistance = BotSpotsMedium * 75 / 100;
			MaximumAddedBotSpotsForDistance = MaximumAddedMedium * 75 / 100;
			NumberOfBotSpotsToReduceToAfterAllAdding = TotalMedium * 75 / 100;
			break;
		default:
			NumberOfBotSpotsPriorToDistance = BotSpotsEasy * 75 / 100;
			MaximumAddedBotSpotsForDistance = MaximumAddedEasy * 75 / 100;
			NumberOfBotSpotsToReduceToAfterAllAdding = TotalEasy * 75 / 100;
			break;
		}
	}

	/// <summary>
	/// Every cell in MapGrid and oldMapGrid is left with null CellAbove, CellBelow, CellToLeft and
	/// CellToRight. MapGrid's cells themselves stay in the list, so any walk along these links
	/// stops at its first step until they are set again.
	/// </summary>
	public void CleanUpAllOldData()
	{
		workingCells.Clear();
		workingCells2.Clear();
		for (int i = 0; i < MapGrid.Count; i++)
		{
			ChunkScriptStampCell item = MapGrid[i];
			item.CellAbove = null;
			item.CellBelow = null;
			item.CellToLeft = null;
			item.CellToRight = null;
		}
		if (oldMapGrid != null)
		{
			for (int j = 0; j < oldMapGrid.Count; j++)
			{
				ChunkScriptStampCell item2 = oldMapGrid[j];
				item2.CellAbove = null;
				item2.CellBelow = null;
				item2.CellToLeft = null;
				item2.CellToRight = null;
			}
			oldMapGrid.Clear();
		}
		MapGridIndexesByRow.Clear();
		if (CellsByGroup != null)
		{
			CellsByGroup.Clear();
		}
		if (CellsByGroupCopy != null)
		{
			CellsByGroupCopy.Clear();
		}
	}

	private MersenneTwister InitializeRandom(int RandomSeed)
	{
		return new MersenneTwister(RandomSeed);
	}

	/// <summary>
	/// Copies each cell's Variable into WorkingVariable as a snapshot for
	/// ClearAllMarkedTileTypesAndSetAnyChangedToVariable. Call this first, or every cell whose
	/// Variable differs from a null WorkingVariable counts as changed.
	/// </summary>
	private void MarkAllTileTypes()
	{
		for (int i = 0; i < MapGrid.Count; i++)
		{
			ChunkScriptStampCell item = MapGrid[i];
			item.WorkingVariable = item.Variable;
		}
	}

	/// <summary>
	/// Any cell whose Variable no longer equals its snapshot gets VariableToSetOnChanged. Every
	/// cell's WorkingVariable is then reset to null, so a new MarkAllTileTypes call is needed
	/// before the next use.
	/// </summary>
	private void ClearAllMarkedTileTypesAndSetAnyChangedToVariable(ChunkScriptVariable VariableToSetOnChanged)
	{
		for (int i = 0; i < MapGrid.Count; i++)
		{
			ChunkScriptStampCell chunkScriptStampCell = MapGrid[i];
			if (chunkScriptStampCell.WorkingVariable != chunkScriptStampCell.Variable)
			{
				chunkScriptStampCell.Variable = VariableToSetOnChanged;
			}
			chunkScriptStampCell.WorkingVariable = null;
		}
	}

	/// <summary>
	/// Collects solid wall tiles that do not touch solid wall, then keeps only those within 3 rows of the
	/// largest Y found. If the largest Y is 20, rows 17 to 20 stay. With no match, workingCells
	/// ends up empty.
	/// </summary>
	private void FindLowestSolidWallTilesNotAdjacentToSolidWall()
	{
		workingCells.Clear();
		int lowestY = 0;
		for (int i = 0; i < MapGrid.Count; i++)
		{
			ChunkScriptStampCell chunkScriptStampCell = MapGrid[i];
			if (TileMatches(chunkScriptStampCell, SolidWall) && !TileAdjacentTo(chunkScriptStampCell, SolidWall))
			{
				workingCells.Add(chunkScriptStampCell);
				if (chunkScriptStampCell.Y > lowestY)
				{
					lowestY = chunkScriptStampCell.Y;
				}
			}
		}
		// Walking backwards lets RemoveAt shift later items without skipping the one that moves
		// into the removed slot.
		for (int i = workingCells.Count - 1; i >= 0; i--)
		{
			if (workingCells[i].Y < lowestY - 3)
			{
				workingCells.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Draws the vertical wall lines first, then the horizontal ones.
	/// </summary>
	private void AddLinesCrossHatch(int xLinesToAddEvery, int yLinesToAddEvery, int xLinesScale, int yLinesScale, MersenneTwister MapRandom)
	{
		AddLinesCrossHatchX(xLinesToAddEvery, xLinesScale, MapRandom);
		AddLinesCrossHatchY(yLinesToAddEvery, yLinesScale, MapRandom);
	}

	private void AddLinesCrossHatchX(int xLinesToAddEvery, int xLinesScale, MersenneTwister MapRandom)
	{
		// A spacing of zero would never advance the loop, so non-positive values draw nothing.
		if (xLinesToAddEvery <= 0 || xLinesScale <= 0)
		{
			return;
		}
		// Lines start at the spacing, not at column 0, and each is xLinesScale columns thick. With
		// spacing 5, scale 2 and width 22, columns 5, 6, 10, 11, 15, 16, 20 and 21 become
		// SolidWall.
		for (int i = xLinesToAddEvery; i < CurrentWidth; i += xLinesToAddEvery)
		{
			for (int j = 0; j < xLinesScale; j++)
			{
				SetColumn(i + j, SolidWall, true);
			}
		}
	}

	private void AddLinesCrossHatchY(int yLinesToAddEvery, int yLinesScale, MersenneTwister MapRandom)
	{
		if (yLinesToAddEvery <= 0 || yLinesScale <= 0)
		{
			return;
		}
		for (int i = yLinesToAddEvery; i < CurrentHeight; i += yLinesToAddEvery)
		{
			for (int j = 0; j < yLinesScale; j++)
			{
				SetRow(i + j, SolidWall, true);
			}
		}
	}

	/// <summary>
	/// Each round regroups the floor, then makes at most one straight cut from a floor cell through
	/// SolidWall. Rounds end when one group remains, after 400 rounds, or after 5 rounds in a row
	/// with no cut.
	/// </summary>
	private void CutStraightInternalPassagesToConnectallSubRooms(MersenneTwister MapRandom)
	{
		if (CellsByGroup == null)
		{
			CellsByGroup = new List<List<ChunkScriptStampCell>>();
		}
		CellsByGroup.Clear();
		int roundCount = 0;
		int roundsWithoutCut = 0;
		bool doubleWide = false;
		bool keepCutting;
		do
		{
			roundCount++;
			SetContiguousTilesIntoGroups(EmptyFloor);
			FourDirection startDirection = FourDirection.North;
			FourDirection direction = FourDirection.North;
			bool didCut = false;
			for (int i = 0; i < CellsByGroup.Count; i++)
			{
				List<ChunkScriptStampCell> group = CellsByGroup[i];
				if (group == null)
				{
					continue;
				}
				// Each group starts at a random direction. On failure the direction steps through
				// the enum order, wraps to North at FourDirection.Length, and stops once it is
				// back at the start.
				direction = (startDirection = (FourDirection)MapRandom.Next(0, 4));
				didCut = false;
				while (!didCut)
				{
					// Resetting WorkingBool makes every cell in the group untried again for the
					// new direction.
					for (int j = 0; j < group.Count; j++)
					{
						group[j].WorkingBool = false;
					}
					// The start index is random, and FindNextUnusedCellInGroup wraps past the end,
					// so cells are tried from a random point until all are marked.
					ChunkScriptStampCell cell = FindNextUnusedCellInGroup(group, MapRandom.Next(0, group.Count));
					while (cell != null)
					{
						switch (direction)
						{
						case FourDirection.North:
						{
							// A North cut needs a same-group neighbour at offset (1, 0) or (-1,
							// 0), and the upward line check against SolidWall must pass. Otherwise
							// this cell is marked and another is tried.
							if ((!DoesTileMatchGroupNumber(cell, 1, 0, cell.GroupNumber) && !DoesTileMatchGroupNumber(cell, -1, 0, cell.GroupNumber)) || !TileInLineMatchesUntilGroupNumberChanges(cell, 0, -1, 0, -1, cell.GroupNumber, SolidWall))
							{
								break;
							}
							didCut = true;
							ChunkScriptStampCell cellAbove = cell.CellAbove;
							// A double-wide hall clears the wall tile to the left of each cut tile
							// if there is one, and otherwise the one to the right.
							doubleWide = MapRandom.Next(0, 100) < ChanceOfDoubleWideHalls;
							while (cellAbove != null && TileMatches(cellAbove, SolidWall))
							{
								cellAbove.Variable = EmptyFloor;
								if (doubleWide)
								{
									if (cellAbove.CellToLeft != null && TileMatches(cellAbove.CellToLeft, SolidWall))
									{
										cellAbove.CellToLeft.Variable = EmptyFloor;
									}
									else if (cellAbove.CellToRight != null && TileMatches(cellAbove.CellToRight, SolidWall))
									{
										cellAbove.CellToRight.Variable = EmptyFloor;
									}
								}
								cellAbove = cellAbove.CellAbove;
							}
							break;
						}
						case FourDirection.South:
							// When DisallowSouthWallCuts is set, didCut stays false, so every cell
							// gets marked and the direction moves on.
							if (!DisallowSouthWallCuts)
							{
								if ((!DoesTileMatchGroupNumber(cell, 1, 0, cell.GroupNumber) && !DoesTileMatchGroupNumber(cell, -1, 0, cell.GroupNumber)) || !TileInLineMatchesUntilGroupNumberChanges(cell, 0, 1, 0, 1, cell.GroupNumber, SolidWall))
								{
									break;
								}
								didCut = true;
								ChunkScriptStampCell cellBelow = cell.CellBelow;
								doubleWide = MapRandom.Next(0, 100) < ChanceOfDoubleWideHalls;
								while (cellBelow != null && TileMatches(cellBelow, SolidWall))
								{
									cellBelow.Variable = EmptyFloor;
									if (doubleWide)
									{
										if (cellBelow.CellToLeft != null && TileMatches(cellBelow.CellToLeft, SolidWall))
										{
											cellBelow.CellToLeft.Variable = EmptyFloor;
										}
										else if (cellBelow.CellToRight != null && TileMatches(cellBelow.CellToRight, SolidWall))
										{
											cellBelow.CellToRight.Variable = EmptyFloor;
										}
									}
									cellBelow = cellBelow.CellBelow;
								}
							}
							break;
						case FourDirection.East:
							if (!DisallowEastWallCuts)
							{
								if ((!DoesTileMatchGroupNumber(cell, 0, 1, cell.GroupNumber) && !DoesTileMatchGroupNumber(cell, 0, -1, cell.GroupNumber)) || !TileInLineMatchesUntilGroupNumberChanges(cell, 1, 0, 1, 0, cell.GroupNumber, SolidWall) || !TileInLineMatchesUntilGroupNumberChanges(cell, 1, 1, 1, 0, cell.GroupNumber, SolidWall))
								{
									break;
								}
								didCut = true;
								ChunkScriptStampCell cellToRight = cell.CellToRight;
								doubleWide = MapRandom.Next(0, 100) < ChanceOfDoubleWideHalls;
								// The East cut goes on only while the tile at offset (0, 1) is
								// also SolidWall. That is the same tile the double-wide step
								// clears, so GetTile there finds a wall.
								while (cellToRight != null && TileMatches(cellToRight, SolidWall) && TileMatches(cellToRight, 0, 1, SolidWall))
								{
									cellToRight.Variable = EmptyFloor;
									if (doubleWide)
									{
										GetTile(cellToRight, 0, 1).Variable = EmptyFloor;
									}
									cellToRight = cellToRight.CellToRight;
								}
							}
							break;
						case FourDirection.West:
							if ((DoesTileMatchGroupNumber(cell, 0, 1, cell.GroupNumber) || DoesTileMatchGroupNumber(cell, 0, -1, cell.GroupNumber)) && TileInLineMatchesUntilGroupNumberChanges(cell, -1, 0, -1, 0, cell.GroupNumber, SolidWall) && TileInLineMatchesUntilGroupNumberChanges(cell, -1, 1, -1, 0, cell.GroupNumber, SolidWall))
							{
								didCut = true;
								ChunkScriptStampCell cellToLeft = cell.CellToLeft;
								doubleWide = MapRandom.Next(0, 100) < ChanceOfDoubleWideHalls;
								while (cellToLeft != null && TileMatches(cellToLeft, SolidWall) && TileMatches(cellToLeft, 0, 1, SolidWall))
								{
									cellToLeft.Variable = EmptyFloor;
									if (doubleWide)
									{
										GetTile(cellToLeft, 0, 1).Variable = EmptyFloor;
									}
									cellToLeft = cellToLeft.CellToLeft;
								}
							}
							break;
						}
						if (didCut)
						{
							break;
						}
						// Marks the cell as tried for this direction so FindNextUnusedCellInGroup
						// skips it. When all cells are marked it returns null and the inner loop
						// ends.
						cell.WorkingBool = true;
						cell = FindNextUnusedCellInGroup(group, MapRandom.Next(0, group.Count));
					}
					if (didCut)
					{
						break;
					}
					direction++;
					if (direction == FourDirection.Length)
					{
						direction = FourDirection.North;
					}
					if (direction == startDirection)
					{
						break;
					}
				}
				if (didCut)
				{
					break;
				}
			}
			if (didCut)
			{
				roundsWithoutCut = 0;
			}
			else
			{
				roundsWithoutCut++;
			}
			SetContiguousTilesIntoGroups(EmptyFloor);
			// The count is read after regrouping, so a cut that joined two regions is already
			// reflected.
			keepCutting = CellsByGroup.Count > 1 && roundCount < 400 && roundsWithoutCut < 5;
		}
		while (keepCutting);
		ClearAllTileGroups();
	}

	/// <summary>
	/// Each round joins the first two non-null groups with an L-shaped cut between a random cell of
	/// each. The round limits are the same as in the straight cutter.
	/// </summary>
	private void CutCrookedInternalPassagesToConnectallSubRooms(MersenneTwister MapRandom)
	{
		if (CellsByGroup == null)
		{
			CellsByGroup = new List<List<ChunkScriptStampCell>>();
		}
		CellsByGroup.Clear();
		int roundCount = 0;
		int roundsWithoutCut = 0;
		bool doubleWide = false;
		bool didCut = false;
		bool keepCutting;
		do
		{
			roundCount++;
			SetContiguousTilesIntoGroups(EmptyFloor);
			List<ChunkScriptStampCell> firstGroup = null;
			List<ChunkScriptStampCell> secondGroup = null;
			didCut = false;
			for (int i = 0; i < CellsByGroup.Count; i++)
			{
				if (CellsByGroup[i] == null)
				{
					continue;
				}
				if (firstGroup == null)
				{
					firstGroup = CellsByGroup[i];
				}
				else
				{
					secondGroup = CellsByGroup[i];
				}
				// Nothing is cut until a second group has been found. Later groups replace secondGroup,
				// but the loop breaks after the first cut.
				if (firstGroup == null || secondGroup == null)
				{
					continue;
				}
				doubleWide = MapRandom.Next(0, 100) < ChanceOfDoubleWideHalls;
				ChunkScriptStampCell fromCell = firstGroup[MapRandom.Next(0, firstGroup.Count)];
				ChunkScriptStampCell toCell = secondGroup[MapRandom.Next(0, secondGroup.Count)];
				didCut = false;
				ChunkScriptStampCell cell = fromCell;
				// The walk moves vertically until Y matches, then horizontally, and clears every
				// visited cell except toCell. From (2,5) to (6,3) it clears (2,5) and (2,4) going
				// up, then (2,3) through (5,3), and stops on (6,3).
				while (cell != toCell)
				{
					// A larger Y moves to CellAbove, so Y grows downward.
					if (cell.Y > toCell.Y)
					{
						cell.Variable = EmptyFloor;
						if (doubleWide)
						{
							if (cell.CellToLeft != null && TileMatches(cell.CellToLeft, SolidWall))
							{
								cell.CellToLeft.Variable = EmptyFloor;
							}
							else if (cell.CellToRight != null && TileMatches(cell.CellToRight, SolidWall))
							{
								cell.CellToRight.Variable = EmptyFloor;
							}
						}
						cell = cell.CellAbove;
						didCut = true;
					}
					else if (cell.Y < toCell.Y)
					{
						cell.Variable = EmptyFloor;
						if (doubleWide)
						{
							if (cell.CellToLeft != null && TileMatches(cell.CellToLeft, SolidWall))
							{
								cell.CellToLeft.Variable = EmptyFloor;
							}
							else if (cell.CellToRight != null && TileMatches(cell.CellToRight, SolidWall))
							{
								cell.CellToRight.Variable = EmptyFloor;
							}
						}
						cell = cell.CellBelow;
						didCut = true;
					}
					else if (cell.X < toCell.X)
					{
						cell.Variable = EmptyFloor;
						if (doubleWide)
						{
							SetTile(cell, 0, 1, EmptyFloor, true);
						}
						cell = cell.CellToRight;
						didCut = true;
					}
					else
					{
						// This branch is reached when X is not less than toCell.X. If X is also
						// not greater, both coordinates match a cell that is not toCell, and the
						// walk stops.
						if (cell.X <= toCell.X)
						{
							break;
						}
						cell.Variable = EmptyFloor;
						if (doubleWide)
						{
							SetTile(cell, 0, 1, EmptyFloor, true);
						}
						cell = cell.CellToLeft;
						didCut = true;
					}
				}
				if (didCut)
				{
					break;
				}
			}
			if (didCut)
			{
				roundsWithoutCut = 0;
			}
			else
			{
				roundsWithoutCut++;
			}
			SetContiguousTilesIntoGroups(EmptyFloor);
			keepCutting = CellsByGroup.Count > 1 && roundCount < 400 && roundsWithoutCut < 5;
		}
		while (keepCutting);
		ClearAllTileGroups();
	}

	/// <summary>
	/// Scans from Index to the end, then from 0 up to Index, and returns the first cell whose
	/// WorkingBool is false. With 5 cells and Index 3 the order is 3, 4, 0, 1, 2. It returns null
	/// once every cell is marked.
	/// </summary>
	private ChunkScriptStampCell FindNextUnusedCellInGroup(List<ChunkScriptStampCell> Cells, int Index)
	{
		for (int i = Index; i < Cells.Count; i++)
		{
			ChunkScriptStampCell cell = Cells[i];
			if (!cell.WorkingBool)
			{
				return cell;
			}
		}
		for (int j = 0; j < Index; j++)
		{
			ChunkScriptStampCell cell = Cells[j];
			if (!cell.WorkingBool)
			{
				return cell;
			}
		}
		return null;
	}
}
