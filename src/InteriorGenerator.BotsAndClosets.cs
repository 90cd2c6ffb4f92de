/*
 * Fills the generated map grid with content by rewriting each cell's Variable: bot spots, closets
 * cut into walls, flavor objects, layered wall borders, and late small chests and computers. Every
 * method reuses the shared lists workingCells and workingCells2 and the per-cell WorkingInt
 * scratch value, so each one clears or refills them before reading. The distance-based placers
 * work in rounds: they measure walking distance from the existing sources, then turn one far-away
 * empty floor cell into a new source, which pushes later picks away from it. The closet placers
 * collect qualifying wall cells, then pick them at random without replacement, turning each into a
 * door with the contents behind it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class InteriorGenerator {

    #region Bot spot placement

    /// <summary>
    /// Seeds bot spots by stamping patterns, adds more far from existing spots, then trims the
    /// total down to the target. The templates local is not read again.
    /// </summary>
    private void PlaceBots(MersenneTwister Random) {
        List <RoomTemplate> templates = this.GetBotPlacement(0);
        workingCells.Clear();
        int stampPasses = 0;

        // Each pass stamps one bot-placement pattern on empty floor and then recounts BotSpot
        // tiles into workingCells. The 300-pass cap ends the loop on maps where stamping cannot
        // reach NumberOfBotSpotsPriorToDistance.
        while (workingCells.Count < this.NumberOfBotSpotsPriorToDistance && stampPasses < 300) {
            this.PlacePatternsOnTopOfEmptyFloor(1, 1, this.GetBotPlacement(0), false, false, false, false, false, false, false, Random);
            this.FindAllTilesOfTypes(new ChunkScriptVariable[] { BotSpot });
            stampPasses++;
        }
        int extraSpotsAdded = 1;

        // The inner call runs before the counter test, so it runs at least once and at most
        // MaximumAddedBotSpotsForDistance times when that is 1 or more. With a maximum of 3: call
        // 1, 1<3, counter 2; call 2, 2<3, counter 3; call 3, 3<3 fails, so three calls. A false
        // return, meaning no spot is far enough away, ends the loop early.
        while (this.PlaceBotsExtraBotInner(Random) && extraSpotsAdded < this.MaximumAddedBotSpotsForDistance) {
            extraSpotsAdded++;
        }
        // Recounts so workingCells holds every bot spot, including those the distance rounds
        // added.
        this.FindAllTilesOfTypes(new ChunkScriptVariable[] { BotSpot });

        // Surplus spots are picked at random and become ExplosiveRune tiles instead of returning
        // to floor. Removing each from the list keeps the count in step, so the loop stops at
        // exactly NumberOfBotSpotsToReduceToAfterAllAdding when it starts above that.
        while (workingCells.Count > this.NumberOfBotSpotsToReduceToAfterAllAdding) {
            int index = Random.Next(0, workingCells.Count);
            workingCells[index].Variable = ExplosiveRune;
            workingCells.RemoveAt(index);
        }
        // Status reads final count / stamping target (trim target).
        this.SetStatus(workingCells.Count.ToString() + "/" + this.NumberOfBotSpotsPriorToDistance + " (" + this.NumberOfBotSpotsToReduceToAfterAllAdding + ")");
    }

    /// <summary>
    /// Adds one bot spot far from all current spots. Returns false when there are no spots to
    /// measure from or the farthest empty floor is closer than MinDistanceForBotSpots. Since the
    /// new spot becomes a source on the next call, repeated calls spread the spots apart.
    /// </summary>
    private bool PlaceBotsExtraBotInner(MersenneTwister Random) {
        this.FindAllTilesOfTypes(new ChunkScriptVariable[] { BotSpot });

        if (workingCells.Count == 0) {
            return false;
        }
        // Clears every cell's WorkingInt to -1 so distances left over from an earlier round cannot
        // be read. Cells the distance fill never reaches keep -1 and fail the later
        // greater-than-zero test.
        int index = 0;
        while (index < this.MapGrid.Count) {
            this.MapGrid[index].WorkingInt = -1;
            index++;
        }
        // Measures distances from the bot spots in workingCells across the listed tile types only,
        // so walls and tile types left off this list are not crossed by the measurement.
        this.FindDistancesFromWorkingCells(new ChunkScriptVariable[] { 
            LootContainerSmall, EmptyFloor, SafeArea1, SafeArea2, SafeArea3, SafeArea4, SafeArea5, SafeArea6, SafeArea7, SafeArea8, 
            SafeArea9, SafeArea10, FlavorObject, DoorStub, DoorLocked, DoorGlass, DoorAuto, DoorBlast, DoorNormal, Mines, 
            Tripwire, ExplosiveRune, ElectricFloor, Switchplate, HumanReactor, KeyMonster, FuelTank
         });
        // Shuffling makes the choice among cells at equal or qualifying distances random rather
        // than tied to grid order.
        Configuration.Randomize(workingCells2, Random);
        int farthestDistance = 0;

        // Finds the largest positive distance on any EmptyFloor cell in workingCells2.
        for (index = workingCells2.Count - 1; index >= 0; index--) {
            ChunkScriptStampCell cell = workingCells2[index];
            if (cell.Variable != EmptyFloor) {
                continue;
            }
            int workingInt = cell.WorkingInt;
            if ((workingInt > 0) && (workingInt > farthestDistance)) {
                farthestDistance = workingInt;
            }
        }

        if (farthestDistance < this.MinDistanceForBotSpots) {
            return false;

        }
        // Lowers the bar to five-sixths of the maximum, using integer division: a maximum of 30
        // gives 25, a maximum of 7 gives 35/6 = 5. Any empty floor cell at or beyond this distance
        // may be chosen, not only the single farthest one.
        farthestDistance = (farthestDistance * 5) / 6;

        // Takes the first qualifying EmptyFloor cell in shuffled order. When the maximum was
        // positive, the cell that set it always passes, so one spot is placed.
        for (index = workingCells2.Count - 1; index >= 0; index--) {
            ChunkScriptStampCell cell2 = workingCells2[index];

            if (cell2.WorkingInt >= farthestDistance) {
                if (cell2.Variable != EmptyFloor) {
                    continue;
                }
                cell2.Variable = BotSpot;
                break;
            }
        }

        return true;
    }

    #endregion

    #region Converting blank closets into contents


    /// <summary>
    /// Builds up to a random count of loot closets: a wall cell next to open floor becomes a locked
    /// or blast door, and a neighbouring wall cell becomes a large loot container. A count of 0 or
    /// less places nothing.
    /// </summary>
    private void PlaceLootClosets(MersenneTwister Random) {
        int closetsLeft = Random.NextWithInclusiveUpperBound(this.LootClosetCountMin, this.LootClosetCountMax);

        if (closetsLeft <= 0) {
            return;
        }
        workingCells.Clear();
        int index = 0;

        while (index < this.MapGrid.Count) {
            ChunkScriptStampCell item = this.MapGrid[index];

            // A candidate must be solid wall, touch empty floor, pass the three-sides wall test,
            // and have at least one of its four neighbours pass the six-sides wall test. That
            // neighbour becomes the container, enclosed in wall behind the door.
            if( ((item.Variable == SolidWall) && this.TileAdjacentTo(item, new ChunkScriptVariable[] { EmptyFloor })) && (this.TileAdjacentToOnThreeSides(item, false, new ChunkScriptVariable[] { SolidWall }) && (this.TileAdjacentToOnSixSides(item.CellAbove, false, new ChunkScriptVariable[] { SolidWall }) ||
                    this.TileAdjacentToOnSixSides(item.CellBelow, false, new ChunkScriptVariable[] { SolidWall }) || this.TileAdjacentToOnSixSides(item.CellToLeft, false, new ChunkScriptVariable[] { SolidWall }) || this.TileAdjacentToOnSixSides(item.CellToRight, false, new ChunkScriptVariable[] { SolidWall })))) {

                workingCells.Add(item);
            }
            index++;
        }

        // Ends when enough closets are placed or candidates run out, so a crowded map can get
        // fewer than closetsLeft. Each pick is removed, so no cell is tried twice.
        while ((closetsLeft > 0) && (workingCells.Count > 0)) {
            index = Random.Next(0, workingCells.Count);
            ChunkScriptStampCell cell = workingCells[index];
            workingCells.RemoveAt(index);

            // Repeats the neighbour tests at pick time because doors and containers placed earlier
            // in this loop may have changed the cell's surroundings. A candidate that fails, or
            // that has no suitable direction, is dropped without using up the count.
            if (this.TileAdjacentTo(cell, new ChunkScriptVariable[] { EmptyFloor }) && this.TileAdjacentToOnThreeSides(cell, false, new ChunkScriptVariable[] { SolidWall })) {

                // Directions are tried in the order above, below, left, right, and only the first
                // that passes is used. The door roll makes DoorLocked with
                // PercentChanceOfLockedDoorsVersusBlast percent odds: at 70, rolls 0 to 69 give
                // locked and 70 to 99 give blast.
                if (this.TileAdjacentToOnSixSides(cell.CellAbove, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellAbove.Variable = LootContainerLarge;
                    closetsLeft--;

                }
                else if (this.TileAdjacentToOnSixSides(cell.CellBelow, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellBelow.Variable = LootContainerLarge;
                    closetsLeft--;

                }
                else if (this.TileAdjacentToOnSixSides(cell.CellToLeft, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellToLeft.Variable = LootContainerLarge;
                    closetsLeft--;

                }
                else if (this.TileAdjacentToOnSixSides(cell.CellToRight, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellToRight.Variable = LootContainerLarge;
                    closetsLeft--;
                }
            }
        }
    }

    /// <summary>
    /// Same selection and door rules as the loot closets, but the enclosed cell becomes an
    /// AmmoChest and the count comes from the ammo minimum and maximum.
    /// </summary>
    private void PlaceAmmoClosets(MersenneTwister Random) {
        int closetsLeft = Random.NextWithInclusiveUpperBound(this.AmmoClosetCountMin, this.AmmoClosetCountMax);

        if (closetsLeft <= 0) {
            return;
        }
        workingCells.Clear();
        int index = 0;
        while (index < this.MapGrid.Count) {
            ChunkScriptStampCell item = this.MapGrid[index];
            if ((item.Variable == SolidWall) && this.TileAdjacentTo(item, new ChunkScriptVariable[] { EmptyFloor }) && (this.TileAdjacentToOnThreeSides(item, false, new ChunkScriptVariable[] { SolidWall }) && (this.TileAdjacentToOnSixSides(item.CellAbove, false, new ChunkScriptVariable[] { SolidWall }) ||
                    this.TileAdjacentToOnSixSides(item.CellBelow, false, new ChunkScriptVariable[] { SolidWall }) || this.TileAdjacentToOnSixSides(item.CellToLeft, false, new ChunkScriptVariable[] { SolidWall }) || this.TileAdjacentToOnSixSides(item.CellToRight, false, new ChunkScriptVariable[] { SolidWall })))) {
                workingCells.Add(item);
            }
            index++;
        }

        while ((closetsLeft > 0) && (workingCells.Count > 0)) {
            index = Random.Next(0, workingCells.Count);
            ChunkScriptStampCell cell = workingCells[index];
            workingCells.RemoveAt(index);

            // Re-tested because earlier closets from this loop may have changed this cell's
            // neighbours.
            if (this.TileAdjacentTo(cell, new ChunkScriptVariable[] { EmptyFloor }) && this.TileAdjacentToOnThreeSides(cell, false, new ChunkScriptVariable[] { SolidWall })) {

                if (this.TileAdjacentToOnSixSides(cell.CellAbove, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellAbove.Variable = AmmoChest;
                    closetsLeft--;

                }
                else if (this.TileAdjacentToOnSixSides(cell.CellBelow, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellBelow.Variable = AmmoChest;
                    closetsLeft--;

                }
                else if (this.TileAdjacentToOnSixSides(cell.CellToLeft, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellToLeft.Variable = AmmoChest;
                    closetsLeft--;

                }
                else if (this.TileAdjacentToOnSixSides(cell.CellToRight, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellToRight.Variable = AmmoChest;
                    closetsLeft--;
                }
            }
        }
    }

    /// <summary>
    /// Same selection and door rules as the other closets, with HullRepairBay contents. Each
    /// continue ends the pick after the first direction that fits, which gives the same above,
    /// below, left, right priority as an else-if chain.
    /// </summary>
    private void PlaceHullRepairClosets(MersenneTwister Random) {
        int closetsLeft = Random.NextWithInclusiveUpperBound(this.HullRepairClosetCountMin, this.HullRepairClosetCountMax);

        if (closetsLeft <= 0) {
            return;
        }
        workingCells.Clear();
        int index = 0;

        while (index < this.MapGrid.Count) {
            ChunkScriptStampCell item = this.MapGrid[index];

            if ((item.Variable == SolidWall) && this.TileAdjacentTo(item, new ChunkScriptVariable[] { EmptyFloor }) && (this.TileAdjacentToOnThreeSides(item, false, new ChunkScriptVariable[] { SolidWall }) && (this.TileAdjacentToOnSixSides(item.CellAbove, false, new ChunkScriptVariable[] { SolidWall }) ||
                    this.TileAdjacentToOnSixSides(item.CellBelow, false, new ChunkScriptVariable[] { SolidWall }) || this.TileAdjacentToOnSixSides(item.CellToLeft, false, new ChunkScriptVariable[] { SolidWall }) || this.TileAdjacentToOnSixSides(item.CellToRight, false, new ChunkScriptVariable[] { SolidWall })))) {

                workingCells.Add(item);
            }
            index++;
        }

        while ((closetsLeft > 0) && (workingCells.Count > 0)) {
            index = Random.Next(0, workingCells.Count);
            ChunkScriptStampCell cell = workingCells[index];
            workingCells.RemoveAt(index);

            if (this.TileAdjacentTo(cell, new ChunkScriptVariable[] { EmptyFloor }) && this.TileAdjacentToOnThreeSides(cell, false, new ChunkScriptVariable[] { SolidWall })) {

                if (this.TileAdjacentToOnSixSides(cell.CellAbove, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellAbove.Variable = HullRepairBay;
                    closetsLeft--;

                    continue;
                }


                if (this.TileAdjacentToOnSixSides(cell.CellBelow, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellBelow.Variable = HullRepairBay;
                    closetsLeft--;


                    continue;
                }

                if (this.TileAdjacentToOnSixSides(cell.CellToLeft, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellToLeft.Variable = HullRepairBay;
                    closetsLeft--;


                    continue;
                }
                if (this.TileAdjacentToOnSixSides(cell.CellToRight, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellToRight.Variable = HullRepairBay;
                    closetsLeft--;
                }
            }
        }
    }


    /// <summary>
    /// Same closet procedure again, placing StealthGeneratorBay contents. The count range is read
    /// from the StealthRepairCloset settings.
    /// </summary>
    private void PlaceStealthClosets(MersenneTwister Random) {
        int closetsLeft = Random.NextWithInclusiveUpperBound(this.StealthRepairClosetCountMin, this.StealthRepairClosetCountMax);

        if (closetsLeft <= 0) {
            return;
        }
        workingCells.Clear();
        int index = 0;

        while (index < this.MapGrid.Count) {
            ChunkScriptStampCell item = this.MapGrid[index];

            if ((item.Variable == SolidWall) && this.TileAdjacentTo(item, new ChunkScriptVariable[] { EmptyFloor }) && (this.TileAdjacentToOnThreeSides(item, false, new ChunkScriptVariable[] { SolidWall }) && (this.TileAdjacentToOnSixSides(item.CellAbove, false, new ChunkScriptVariable[] { SolidWall }) ||
                    this.TileAdjacentToOnSixSides(item.CellBelow, false, new ChunkScriptVariable[] { SolidWall }) || this.TileAdjacentToOnSixSides(item.CellToLeft, false, new ChunkScriptVariable[] { SolidWall }) || this.TileAdjacentToOnSixSides(item.CellToRight, false, new ChunkScriptVariable[] { SolidWall })))) {

                workingCells.Add(item);
            }
            index++;
        }

        while ((closetsLeft > 0) && (workingCells.Count > 0)) {
            index = Random.Next(0, workingCells.Count);
            ChunkScriptStampCell cell = workingCells[index];
            workingCells.RemoveAt(index);

            if (this.TileAdjacentTo(cell, new ChunkScriptVariable[] { EmptyFloor }) && this.TileAdjacentToOnThreeSides(cell, false, new ChunkScriptVariable[] { SolidWall })) {

                if (this.TileAdjacentToOnSixSides(cell.CellAbove, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellAbove.Variable = StealthGeneratorBay;
                    closetsLeft--;

                    continue;
                }

                if (this.TileAdjacentToOnSixSides(cell.CellBelow, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellBelow.Variable = StealthGeneratorBay;
                    closetsLeft--;


                    continue;
                }
                if (this.TileAdjacentToOnSixSides(cell.CellToLeft, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellToLeft.Variable = StealthGeneratorBay;
                    closetsLeft--;


                    continue;
                }

                if (this.TileAdjacentToOnSixSides(cell.CellToRight, false, new ChunkScriptVariable[] { SolidWall })) {
                    cell.Variable = (Random.Next(0, 100) < PercentChanceOfLockedDoorsVersusBlast) ? DoorLocked : DoorBlast;
                    cell.CellToRight.Variable = StealthGeneratorBay;
                    closetsLeft--;
                }
            }
        }
    }

    #endregion

    #region Flavor objects

    /// <summary>
    /// Scatters up to a random count of flavor objects on empty floor, optionally only against
    /// walls, and optionally skipping cells that would close off a narrow passage.
    /// </summary>
    private void PlaceFlavorObjects(MersenneTwister Random) {
        int objectsLeft = Random.NextWithInclusiveUpperBound(this.FlavorObjectCountMin, this.FlavorObjectCountMax);

        if (objectsLeft <= 0) {
            return;
        }
        workingCells.Clear();
        int index = 0;

        while (index < this.MapGrid.Count) {
            ChunkScriptStampCell item = this.MapGrid[index];

            // A candidate is empty floor that passes the three-sides test against floor or flavor
            // objects. The negated clause adds the wall requirement only when
            // FlavorObjectsMustBeNextToWall is set; when it is false, every cell passes that
            // clause.
            if ((item.Variable == EmptyFloor) && this.TileAdjacentToOnThreeSides(item, false, new ChunkScriptVariable[] { EmptyFloor, FlavorObject }) && !(this.FlavorObjectsMustBeNextToWall && !this.TileAdjacentTo(item, new ChunkScriptVariable[] { SolidWall }))) {

                workingCells.Add(item);
            }
            index++;
        }

        while ((objectsLeft > 0) && (workingCells.Count > 0)) {
            index = Random.Next(0, workingCells.Count);
            ChunkScriptStampCell cell = workingCells[index];
            workingCells.RemoveAt(index);

            // The candidate test is repeated at pick time, so a cell whose state has changed since
            // collection is dropped.
            if ((cell.Variable == EmptyFloor) && this.TileAdjacentToOnThreeSides(cell, false, new ChunkScriptVariable[] { EmptyFloor, FlavorObject }) && !(this.FlavorObjectsMustBeNextToWall && !this.TileAdjacentTo(cell, new ChunkScriptVariable[] { SolidWall }))) {

                // With a wall on the left and a wall at X+1 or X+2 on the same row, the cell sits
                // in a passage at most three cells wide, and an object there could fill it. The
                // second clause applies the same test with the wall above and the cells at Y+1 and
                // Y+2. Skipped cells do not reduce objectsLeft.
                if (this.FlavorObjectsMustNotEntirelyBlockHallways && (
                    (this.TileMatches(cell.CellToLeft, new ChunkScriptVariable[] { SolidWall }) && this.TileRangeAnyMatches(cell.X + 1, cell.X + 2, cell.Y, cell.Y, new ChunkScriptVariable[] { SolidWall }))

                    ||


                    (this.TileMatches(cell.CellAbove, new ChunkScriptVariable[] { SolidWall }) && this.TileRangeAnyMatches(cell.X, cell.X, cell.Y + 1, cell.Y + 2, new ChunkScriptVariable[] { SolidWall }))
                )) {
                    continue;
                }
                cell.Variable = FlavorObject;
                objectsLeft--;
            }
        }
    }

    #endregion

    #region Wall borders

    /// <summary>
    /// Turns the solid wall into three layers of border: WallBorder1 where wall meets any other
    /// tile, WallBorder2 one step further in, and WallBorder3 one step beyond that. The passes must
    /// run in this order, since each reads the previous one's output.
    /// </summary>
    private void PlaceWallBorders() {
        int index = 0;

        while (index < this.MapGrid.Count) {
            ChunkScriptStampCell item = this.MapGrid[index];

            // WallBorder1 is in the ignore list, so a cell converted earlier in this same pass
            // does not make its wall neighbours convert too. The first layer is therefore one cell
            // thick whatever the scan order.
            if ((item.Variable == SolidWall) && this.TileAdjacentToAnythingElseOnAnyOfSixSides(item, true, new ChunkScriptVariable[] { SolidWall, WallBorder1 })) {
                item.Variable = WallBorder1;
            }
            index++;
        }
        index = 0;

        while (index < this.MapGrid.Count) {
            ChunkScriptStampCell cell2 = this.MapGrid[index];

            // Only cells still SolidWall next to the first layer change. New WallBorder2 cells are
            // not the tile tested for, so this pass does not spread within itself either.
            if ((cell2.Variable == SolidWall) && this.TileAdjacentToOnAnyOfSixSides(cell2, new ChunkScriptVariable[] { WallBorder1 })) {
                cell2.Variable = WallBorder2;
            }
            index++;
        }
        index = 0;

        while (index < this.MapGrid.Count) {
            ChunkScriptStampCell cell3 = this.MapGrid[index];

            if ((cell3.Variable == SolidWall) && this.TileAdjacentToOnAnyOfSixSides(cell3, new ChunkScriptVariable[] { WallBorder2 })) {
                cell3.Variable = WallBorder3;
            }
            index++;
        }
    }


    #endregion

    #region Small chests at very end

    /// <summary>
    /// Adds small loot chests late in generation, each far from the landing zone and from the
    /// chests already placed.
    /// </summary>
    private void SeedSmallLootChestPickupsAtVeryEnd(MersenneTwister Random) {
        this.FindAllTilesOfTypes(new ChunkScriptVariable[] { EmptyFloor });

        if (workingCells.Count == 0) {
            return;
        }
        // Copies the empty floor cells into workingCells2 because the inner method refills
        // workingCells with its distance sources. That copy is its only candidate list, and it is
        // not refreshed between calls.
        workingCells2.Clear();
        int index = 0;

        while (index < workingCells.Count) {
            workingCells2.Add(workingCells[index]);
            index++;
        }
        workingCells.Clear();
        int extraCallsMade = 0;

        // The inner call runs before the counter test, so up to nine chests can be added: after
        // the ninth successful call the counter is 8 and 8<8 fails.
        while (this.SeedSmallLootChestPickupsAtVeryEndInner(Random) && (extraCallsMade < 8)) {
            extraCallsMade++;
        }
    }

    /// <summary>
    /// Places one LootContainerSmall on empty floor that is far from every landing zone and
    /// existing small chest and not beside any door. Returns false when there are no sources or
    /// nothing reaches MinDistanceForSmallLootChests.
    /// </summary>
    private bool SeedSmallLootChestPickupsAtVeryEndInner(MersenneTwister Random) {
        // Including LootContainerSmall as a source makes each new chest repel the next one.
        this.FindAllTilesOfTypes(new ChunkScriptVariable[] { LandingZone, LootContainerSmall });

        if (workingCells.Count == 0) {
            return false;
        }
        int index = 0;

        // Resets WorkingInt so only distances from this round's fill are read.
        while (index < this.MapGrid.Count) {
            this.MapGrid[index].WorkingInt = -1;
            index++;
        }

        // This set also lets distances pass through MissionExit and FinaleZone tiles. Existing
        // small chests are left out, unlike in the bot-spot measurement.
        this.FindDistancesFromWorkingCells(new ChunkScriptVariable[] { 
            EmptyFloor, SafeArea1, SafeArea2, SafeArea3, SafeArea4, SafeArea5, SafeArea6, SafeArea7, SafeArea8, SafeArea9, 
            SafeArea10, FlavorObject, DoorStub, DoorLocked, DoorGlass, DoorAuto, DoorBlast, DoorNormal, MissionExit, FinaleZone, 
            Mines, Tripwire, ExplosiveRune, ElectricFloor, Switchplate, HumanReactor, KeyMonster, FuelTank
         });

        Configuration.Randomize(workingCells2, Random);
        int farthestDistance = 0;

        for (index = workingCells2.Count - 1; index >= 0; index--) {
            ChunkScriptStampCell cell = workingCells2[index];
            // Cells already turned into chests stay in workingCells2 but fail the EmptyFloor
            // check, so they are never chosen again.
            if ((cell.Variable == EmptyFloor) && !this.TileAdjacentTo(cell, new ChunkScriptVariable[] { DoorStub, DoorLocked, DoorGlass, DoorAuto, DoorBlast, DoorNormal })) {
                int workingInt = cell.WorkingInt;

                if ((workingInt > 0) && (workingInt > farthestDistance)) {
                    farthestDistance = workingInt;
                }
            }
        }

        if (farthestDistance < this.MinDistanceForSmallLootChests) {
            return false;
        }
        // Five-sixths of the farthest distance, rounded down as in the bot-spot placement, e.g. 12
        // gives 10.
        farthestDistance = (farthestDistance * 5) / 6;

        for (index = workingCells2.Count - 1; index >= 0; index--) {
            ChunkScriptStampCell cell2 = workingCells2[index];

            // The door-adjacency test is applied here as well, so the chosen cell meets the same
            // rules used to find the maximum.
            if (cell2.WorkingInt >= farthestDistance) {
                if (cell2.Variable != EmptyFloor) {
                    continue;
                }
                if (this.TileAdjacentTo(cell2, new ChunkScriptVariable[] { DoorStub, DoorLocked, DoorGlass, DoorAuto, DoorBlast, DoorNormal })) {
                    continue;
                }
                cell2.Variable = LootContainerSmall;
                break;
            }
        }

        return true;
    }


    #endregion

    #region Place computers at very end

    /// <summary>
    /// Places computers late in generation with the same distance-round pattern as the small
    /// chests, passing Style through to each round.
    /// </summary>
    private void SeedComputersAtVeryEnd(MersenneTwister Random, InteriorGenerationStyle Style) {
        this.FindAllTilesOfTypes(new ChunkScriptVariable[] { EmptyFloor });

        if (workingCells.Count == 0) {
            return;
        }
        // workingCells2 keeps the empty floor list because workingCells is rebuilt by later
        // searches.
        workingCells2.Clear();
        int index = 0;

        while (index < workingCells.Count) {
            workingCells2.Add(workingCells[index]);
            index++;
        }
        workingCells.Clear();
        int computersAdded = 0;

        // The inner call runs before the limit check, so one call happens even when
        // MaxComputersPerLevel is 0, and up to MaxComputersPerLevel + 1 calls can succeed.
        while (this.SeedComputersAtVeryEndInner(Random, Style) && (computersAdded < this.MaxComputersPerLevel)) {
            computersAdded++;
        }
    }


    #endregion
}
