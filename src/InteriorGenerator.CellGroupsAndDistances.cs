/*
 * Edits and analyses the cell list MapGrid in place: bounded passes rewrite each cell's Variable,
 * a flood fill labels 4-connected runs of matching cells with a GroupNumber and lists them per
 * group in CellsByGroup, and breadth-first passes write step counts into each cell's WorkingInt.
 * The list workingCells is shared scratch: ReplaceSingleCellOfXWithYWithinBounds and
 * FindAllTilesOfTypes clear and refill it, and both distance searches use it and leave it empty.
 * FindAllTilesOfTypes must therefore come right before FindDistancesFromWorkingCells. Spreading
 * follows the CellAbove, CellBelow, CellToLeft and CellToRight links, and the early exits on Y
 * assume MapGrid runs in ascending Y.
 */
using System.Collections.Generic;

public partial class InteriorGenerator {
	void ReplaceAllCellsOfXWithYIfAboveAndBelow(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int MinY, int MaxY)
	{
		ChunkScriptStampCell cell;

		for (int i = 0; i < MapGrid.Count; i++)
		{
			cell = (ChunkScriptStampCell)MapGrid[i];

			// MinY is inclusive and MaxY exclusive, so MinY 2 and MaxY 5 touch rows 2, 3 and 4
			// only.
			if (cell.Y < MinY)
				continue;

			if (cell.Y >= MaxY)
				break; //Safe since this is ordered by Y

			if (cell.Variable == TypeToReplace)
				cell.Variable = TypeToBecome;
		}
	}

	void VerticalReplaceSingleCellsOfXWithY(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int StartingY, int EndingY, int SeedOneEveryTiles, bool RequireSpacingAroundReplacedTile, MersenneTwister Random)
	{
		// Splits the rows into bands of SeedOneEveryTiles and replaces at most one cell per band.
		// SeedOneEveryTiles must be positive or y never advances. With StartingY 0, EndingY 10 and
		// 4 per band, the bands are 0–4, 4–8 and 8–10, the last clamped below.
		for (int y = StartingY; y < EndingY; y += SeedOneEveryTiles)
		{
			int endingY = y + SeedOneEveryTiles;
			if (endingY > EndingY)
				endingY = EndingY;

			// The callee treats its end bounds as inclusive, so each band's last row is also the
			// next band's first row.
			ReplaceSingleCellOfXWithYWithinBounds(TypeToReplace, TypeToBecome, 0, y, CurrentWidth, endingY, RequireSpacingAroundReplacedTile, Random);
		}
	}

	void ReplaceSingleCellOfXWithYWithinBounds(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int StartingX, int StartingY, int EndingX, int EndingY, bool RequireSpacingAroundReplacedTile, MersenneTwister Random)
	{
		// Clearing here discards anything a caller had gathered in workingCells.
		workingCells.Clear();

		ChunkScriptStampCell cell;
		for (int i = 0; i < MapGrid.Count; i++)
		{
			cell = (ChunkScriptStampCell)MapGrid[i];

			if (cell.X < StartingX)
				continue;

			// Both X and Y bounds are inclusive here, unlike the half-open Y range of
			// ReplaceAllCellsOfXWithYIfAboveAndBelow.
			if (cell.X > EndingX)
				continue;

			if (cell.Y < StartingY)
				continue;

			if (cell.Y > EndingY)
				break; //Safe since this is ordered by Y

			if (cell.Variable != TypeToReplace)
				continue;

			// A candidate needs all four neighbours present and of TypeToReplace, so cells on the
			// grid edge or touching another type are never picked.
			if (RequireSpacingAroundReplacedTile)
			{
				if (cell.CellAbove == null || cell.CellAbove.Variable != TypeToReplace)
					continue;

				if (cell.CellBelow == null || cell.CellBelow.Variable != TypeToReplace)
					continue;

				if (cell.CellToLeft == null || cell.CellToLeft.Variable != TypeToReplace)
					continue;

				if (cell.CellToRight == null || cell.CellToRight.Variable != TypeToReplace)
					continue;
			}

			workingCells.Add(cell); //Got eeem
		}

		if (workingCells.Count > 0)
		{
			// Every candidate has the same chance; only this one cell changes, so the spacing test
			// made on the others is not disturbed.
			workingCells[Random.Next(0, workingCells.Count)].Variable = TypeToBecome;
			workingCells.Clear();
		}
	}

	void ReplaceAllCellsOfXWithYWithinBounds(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int StartingX, int StartingY, int EndingX, int EndingY) {
		ChunkScriptStampCell cell;

		for (int i = 0; i < MapGrid.Count; i++)
		{
			cell = (ChunkScriptStampCell)MapGrid[i];

			// Bounds are inclusive on all four sides.
			if (cell.X < StartingX)
				continue;

			if (cell.X > EndingX)
				continue;

			if (cell.Y < StartingY)
				continue;

			if (cell.Y > EndingY)
				break; //Safe since this is ordered by Y

			if (cell.Variable == TypeToReplace)
				cell.Variable = TypeToBecome;
		}
	}

	void SetTilesWithinBounds(ChunkScriptVariable TypeToBecome, int StartingX, int StartingY, int EndingX, int EndingY)
	{
		ChunkScriptStampCell cell;

		for (int i = 0; i < MapGrid.Count; i++)
		{
			cell = (ChunkScriptStampCell)MapGrid[i];

			if (cell.X < StartingX)
				continue;

			if (cell.X > EndingX)
				continue;

			if (cell.Y < StartingY)
				continue;

			if (cell.Y > EndingY)
				break; //Safe since this is ordered by Y

			// Overwrites every cell in the box whatever its current Variable.
			cell.Variable = TypeToBecome;
		}
	}

	void ClearAllTileGroups()
	{
		// -1 marks a cell as ungrouped; the grouping code treats any value of 0 or more as already
		// claimed.
		for (int i = 0; i < MapGrid.Count; i++)
			MapGrid[i].GroupNumber = -1;

		if (CellsByGroup != null)
			CellsByGroup.Clear();
	}

	void ClearCopiedTileGroups()
	{
		if (CellsByGroupCopy != null)
			CellsByGroupCopy.Clear();
	}

	/// <summary>
	/// Builds new inner lists that hold the same cell objects, so later changes to CellsByGroup's
	/// lists leave the copy alone, while changes to a cell's GroupNumber or Variable show through
	/// both.
	/// </summary>
	void CopyCellsByGroup() //Allocates memory if non-existent, doesn't if already exists (and recommended it doesn't)
	{
		if (CellsByGroup == null)
			return;

		if (CellsByGroupCopy == null)
			CellsByGroupCopy = new List<List<ChunkScriptStampCell>>();
		else
			CellsByGroupCopy.Clear();

		List<ChunkScriptStampCell> oldList;
		List<ChunkScriptStampCell> newList;

		for (int i = 0; i < CellsByGroup.Count; i++)
		{
			oldList = (List<ChunkScriptStampCell>)CellsByGroup[i];
			newList = new List<ChunkScriptStampCell>();
			CellsByGroupCopy.Add(newList);

			for (int j = 0; j < oldList.Count; j++)
				newList.Add(oldList[j]);
		}
	}

	void SetContiguousTilesIntoGroups(params ChunkScriptVariable[] DataToMatch)
	{
		// Because CellsByGroup is emptied here, group numbers run 0, 1, 2… in MapGrid order and
		// equal their index in CellsByGroup.
		ClearAllTileGroups();

		if (CellsByGroup == null)
			CellsByGroup = new List<List<ChunkScriptStampCell>>();

		int currentGroupNumber = 0;

		ChunkScriptStampCell cell;
		List<ChunkScriptStampCell> tiles;
		for (int i = 0; i < MapGrid.Count; i++)
		{
			cell = (ChunkScriptStampCell)MapGrid[i];

			// Cells already pulled into an earlier group by the flood fill are skipped, so each
			// matching region is seeded once, by its first cell in MapGrid order.
			if (cell == null || cell.GroupNumber >= 0)
				continue;

			for (int j = 0; j < DataToMatch.Length; j++)
			{
				if (DataToMatch[j] == cell.Variable)
				{
					if (CellsByGroup.Count <= currentGroupNumber)
						CellsByGroup.Add(new List<ChunkScriptStampCell>());

					tiles = (List<ChunkScriptStampCell>)CellsByGroup[currentGroupNumber];

					// Fills the whole region from this seed before the scan moves on; cells whose
					// Variable matches nothing stay at -1.
					AddCellAndAllMatchingAdjacentCellsToGroup(cell, currentGroupNumber, tiles, DataToMatch);
					currentGroupNumber++;

					break;
				}
			}
		}
	}

	void SetContiguousTilesIntoGroupsWithinBounds(int MinX, int MinY, int MaxX, int MaxY, params ChunkScriptVariable[] DataToMatch)
	{
		ClearAllTileGroups();

		if (CellsByGroup == null)
			CellsByGroup = new List<List<ChunkScriptStampCell>>();

		int currentGroupNumber = 0;

		ChunkScriptStampCell cell;
		List<ChunkScriptStampCell> tiles;
		for (int i = 0; i < MapGrid.Count; i++)
		{
			cell = (ChunkScriptStampCell)MapGrid[i];

			if (cell == null || cell.GroupNumber >= 0)
				continue;

			// Only the seed cell must lie in the box; the flood fill follows neighbour links and
			// can spread beyond it.
			if (cell.X < MinX)
				continue;

			if (cell.X > MaxX)
				continue;

			if (cell.Y < MinY)
				continue;

			// Uses continue rather than break, so every remaining cell is still scanned.
			if (cell.Y > MaxY)
				continue;

			for (int j = 0; j < DataToMatch.Length; j++)
			{
				if (DataToMatch[j] == cell.Variable)
				{
					if (CellsByGroup.Count <= currentGroupNumber)
						CellsByGroup.Add(new List<ChunkScriptStampCell>());

					tiles = (List<ChunkScriptStampCell>)CellsByGroup[currentGroupNumber];

					AddCellAndAllMatchingAdjacentCellsToGroup(cell, currentGroupNumber, tiles, DataToMatch);
					currentGroupNumber++;

					break;
				}
			}
		}
	}

	void AddCellAndAllMatchingAdjacentCellsToGroup(ChunkScriptStampCell Cell, int CurrentGroupNumber, List<ChunkScriptStampCell> Cells, ChunkScriptVariable[] DataToMatch)
	{
		// Returning on an already grouped seed keeps a cell from belonging to two groups.
		if (Cell.GroupNumber >= 0)
			return;

		Cell.GroupNumber = CurrentGroupNumber;
		Cells.Add(Cell);

		// Cells doubles as the queue: j marks the next unexpanded cell and keeps its value across
		// passes. Seed alone gives Count 1; expanding index 0 may add two cells, so Count becomes
		// 3 and the next pass expands indices 1 and 2. The loop stops on a pass that adds nothing.
		int maxCellsCount = 0;
		int j = 0;

		for (; ; )
		{
			if (maxCellsCount == Cells.Count)
				break;
			else
				maxCellsCount = Cells.Count;

			for (; j < maxCellsCount; j++)
				AddCellAndAllMatchingAdjacentCellsToGroupInternal(Cells[j], CurrentGroupNumber, Cells, DataToMatch);
		}
	}

	void AddCellAndAllMatchingAdjacentCellsToGroupInternal(ChunkScriptStampCell Cell, int CurrentGroupNumber, List<ChunkScriptStampCell> Cells, ChunkScriptVariable[] DataToMatch)
	{
		// Each neighbour is labelled as it is queued, so it can never be queued twice.
		if (Cell.CellAbove != null && Cell.CellAbove.GroupNumber < 0 && TileMatches(Cell.CellAbove, DataToMatch))
		{
			Cell.CellAbove.GroupNumber = CurrentGroupNumber;
			Cells.Add(Cell.CellAbove);
		}

		if (Cell.CellBelow != null && Cell.CellBelow.GroupNumber < 0 && TileMatches(Cell.CellBelow, DataToMatch))
		{
			Cell.CellBelow.GroupNumber = CurrentGroupNumber;
			Cells.Add(Cell.CellBelow);
		}

		if (Cell.CellToLeft != null && Cell.CellToLeft.GroupNumber < 0 && TileMatches(Cell.CellToLeft, DataToMatch))
		{
			Cell.CellToLeft.GroupNumber = CurrentGroupNumber;
			Cells.Add(Cell.CellToLeft);
		}

		if (Cell.CellToRight != null && Cell.CellToRight.GroupNumber < 0 && TileMatches(Cell.CellToRight, DataToMatch))
		{
			Cell.CellToRight.GroupNumber = CurrentGroupNumber;
			Cells.Add(Cell.CellToRight);
		}
	}

	bool SetStampCellDistanceFromCoordinate(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, int Distance, List<ChunkScriptStampCell> CellsListToAddTo, params ChunkScriptVariable[] DataToMatch)
	{
		return SetStampCellDistanceFromCoordinate(GetTile(StartingCell, XOffset, YOffset), Distance, CellsListToAddTo, DataToMatch);
	}

	bool SetStampCellDistanceFromCoordinate(ChunkScriptStampCell Cell, int Distance, List<ChunkScriptStampCell> CellsListToAddTo, params ChunkScriptVariable[] DataToMatch)
	{
		// A WorkingInt of 0 or more means a distance is already set; since the searches go outward
		// in rings, the first value written is the smallest.
		if (Cell == null || Cell.WorkingInt >= 0 || Cell.Variable == null)
			return false;

		bool matches = false;

		for (int i = 0; i < DataToMatch.Length; i++)
		{
			if (Cell.Variable == DataToMatch[i])
			{
				matches = true;
				break;
			}
		}

		if (!matches)
			return false;

		// The true result lets the caller count new cells and so detect when a ring comes up
		// empty.
		Cell.WorkingInt = Distance;
		CellsListToAddTo.Add(Cell);
		return true;
	}

	void FindDistanceBetweenContiguousPoints(ChunkScriptStampCell StartingCell, bool ClearPriorWorkingInts, params ChunkScriptVariable[] DataToMatch)
	{
		ChunkScriptStampCell chunkScript;

		// Only values at 0 or above are reset; without the reset, cells left from an earlier
		// search act as walls and keep their old distances.
		if (ClearPriorWorkingInts)
		{
			for (int i = 0; i < MapGrid.Count; i++)
			{
				chunkScript = (ChunkScriptStampCell)MapGrid[i];

				if (chunkScript.WorkingInt < 0)
					continue;

				chunkScript.WorkingInt = -1;
			}
		}

		int currentDistance = 1;

		workingCells.Clear();
		// The starting cell gets 0 without any check against DataToMatch.
		StartingCell.WorkingInt = 0;
		workingCells.Add(StartingCell);

		int foundTiles = 1;

		while (foundTiles > 0)
		{
			foundTiles = 0;

			// Going backwards and removing each cell means newly found cells, appended at the end,
			// are not expanded in this pass. Each pass thus handles exactly one ring: neighbours
			// get 1, their neighbours 2, and so on, so every reached cell holds its shortest
			// 4-connected step count.
			for (int i = workingCells.Count - 1; i >= 0; i--)
			{
				chunkScript = (ChunkScriptStampCell)workingCells[i];
				workingCells.RemoveAt(i);

				if (SetStampCellDistanceFromCoordinate(chunkScript.CellAbove, currentDistance, workingCells, DataToMatch))
					foundTiles++;

				if (SetStampCellDistanceFromCoordinate(chunkScript.CellBelow, currentDistance, workingCells, DataToMatch))
					foundTiles++;

				if (SetStampCellDistanceFromCoordinate(chunkScript.CellToLeft, currentDistance, workingCells, DataToMatch))
					foundTiles++;

				if (SetStampCellDistanceFromCoordinate(chunkScript.CellToRight, currentDistance, workingCells, DataToMatch))
					foundTiles++;
			}

			currentDistance++;
		}
	}

	void FindDistancesFromWorkingCells(params ChunkScriptVariable[] DataToMatch)
	{
		ChunkScriptStampCell chunkScript;

		// Every cell already in workingCells is a source at distance 0, so each reached cell ends
		// up with its distance to the nearest source. WorkingInt values are not reset here, so
		// stale ones from an earlier search must be cleared by the caller.
		for (int i = 0; i < workingCells.Count; i++)
		{
			chunkScript = (ChunkScriptStampCell)workingCells[i];
			chunkScript.WorkingInt = 0;
		}

		int currentDistance = 1;

		int foundTiles = 1;

		while (foundTiles > 0)
		{
			foundTiles = 0;

			for (int i = workingCells.Count - 1; i >= 0; i--)
			{
				chunkScript = (ChunkScriptStampCell)workingCells[i];
				workingCells.RemoveAt(i);

				if (SetStampCellDistanceFromCoordinate(chunkScript.CellAbove, currentDistance, workingCells, DataToMatch))
					foundTiles++;

				if (SetStampCellDistanceFromCoordinate(chunkScript.CellBelow, currentDistance, workingCells, DataToMatch))
					foundTiles++;

				if (SetStampCellDistanceFromCoordinate(chunkScript.CellToLeft, currentDistance, workingCells, DataToMatch))
					foundTiles++;

				if (SetStampCellDistanceFromCoordinate(chunkScript.CellToRight, currentDistance, workingCells, DataToMatch))
					foundTiles++;
			}

			currentDistance++;
		}
	}

	void FindAllTilesOfTypes(params ChunkScriptVariable[] DataTypes)
	{
		// Refills workingCells with every matching cell, ready to serve as the sources for
		// FindDistancesFromWorkingCells.
		workingCells.Clear();

		ChunkScriptStampCell cell;
		for (int i = 0; i < MapGrid.Count; i++)
		{
			cell = (ChunkScriptStampCell)MapGrid[i];

			if (TileMatches(cell, DataTypes))
				workingCells.Add(cell);
		}
	}
}
