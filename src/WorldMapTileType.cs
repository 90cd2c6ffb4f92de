    public enum WorldMapTileType {
        /// <summary>
        /// Values are implicit and follow declaration order from None = 0, so new kinds go just
        /// before Length; inserting anywhere else renumbers every later member.
        /// </summary>
        None,
        /// <summary>
        /// a default spot
        /// </summary>
        Floor,
        /// <summary>
        /// Is about what it says on the tin. A good source of electricity.
        /// </summary>
        EnergyReactor,
        /// <summary>
        /// Player Spawn point.
        /// </summary>
        LandingZone,
        /// <summary>
        /// Structure Weapons
        /// </summary>
        ArmoryStructure,
        /// <summary>
        /// Blocks ML and Bots, disregard gap for ML/Bots. Shuttle and Drones.
        /// </summary>
        Blockade_TwoTile_Rotation0,
        /// <summary>
        /// Blocks ML and Bots, disregard gap for ML/Bots. Shuttle and Drones.
        /// </summary>
        Blockade_FourTile_Rotation0,
        /// <summary>
        /// Blocks ML and Bots, disregard gap for ML/Bots. Shuttle and Drones.
        /// </summary>
        Blockade_SixTile_Rotation0,
        /// <summary>
        /// Blocks ML and Bots, disregard gap for ML/Bots. Shuttle and Drones.
        /// </summary>
        Blockade_TwoTile_Rotation90,
        /// <summary>
        /// Blocks ML and Bots, disregard gap for ML/Bots. Shuttle and Drones.
        /// </summary>
        Blockade_FourTile_Rotation90,
        /// <summary>
        /// Blocks ML and Bots, disregard gap for ML/Bots. Shuttle and Drones.
        /// </summary>
        Blockade_SixTile_Rotation90,

        //Blocks Bots, but not ML such to act as a doorway for machine lords.
        Door_Normal_Rotation0,
        /// <summary>
        /// Each Rotation0 member is directly followed by its Rotation90 twin, so the rotated kind
        /// is always the next value.
        /// </summary>
        Door_Normal_Rotation90,

        //Non-solid mostly functioning like floor.
        Door_Normal_Half_Rotation0,
        /// <summary>
        /// Half doors repeat the full door pairs, each half kind declared after its full kind.
        /// </summary>
        Door_Normal_Half_Rotation90,

        //Acts like a normal door, but only opens once.
        Door_Auto_Rotation0,
        /// <summary>
        /// Auto doors follow the same Rotation0 then Rotation90 order as normal doors.
        /// </summary>
        Door_Auto_Rotation90,

        //Non-solid mostly functioning like floor. Acts like a normal door, but only opens once.
        Door_Auto_Half_Rotation0,
        Door_Auto_Half_Rotation90,

        //Blocks Bots and ML.
        Door_Locked_Rotation0,
        Door_Locked_Rotation90,

        //Non-solid mostly functioning like floor. Blocks Bots and ML.
        Door_Locked_Half_Rotation0,
        Door_Locked_Half_Rotation90,

        //If it somehow gets destroy it may cause contamination.
        //Blocks bots from passing. 
        Door_Blast_Rotation0,
        Door_Blast_Rotation90,

        //Non-solid mostly functioning like floor.
        //If it somehow gets destroy it may cause contamination.
        //Blocks bots from passing. 
        Door_Blast_Half_Rotation0,
        Door_Blast_Half_Rotation90,

        //Blocks bots and ML, much like quasi-wall segments.
        Door_Glass_Rotation0,
        Door_Glass_Rotation90,

        //Non-solid mostly functioning like floor.
        //Blocks bots and ML, much like quasi-wall segments.
        Door_Glass_Half_Rotation0,
        Door_Glass_Half_Rotation90,

        /// <summary>
        /// Can drop parts on it.
        /// </summary>
        LootContainer,
        /// <summary>
        /// Can drop ammo on it.
        /// </summary>
        AmmoChest,
        /// <summary>
        /// Useful tiles to make it obvious where the boundary of the map can legally appear on.
        /// </summary>
        WallBorder,
        /// <summary>
        /// See note on LootContainerEmpty
        /// </summary>
        AmmoChestEmpty,
        /// <summary>
        /// This basically translates into loot that the player found, but had some time desync where another entity was ahead of it, thus secured the loot in this instance.
        /// </summary>
        LootContainerEmpty,
        /// <summary>
        /// These small objects serve to add small objects unique to each tile.
        /// </summary>
        FlavorObject1,
        /// <summary>
        /// FlavorObject1 to 16 are consecutive, so FlavorObjectN is FlavorObject1 plus N minus 1
        /// within this run only.
        /// </summary>
        FlavorObject2,
        FlavorObject3,
        FlavorObject4,
        FlavorObject5,
        FlavorObject6,
        FlavorObject7,
        FlavorObject8,
        FlavorObject9,
        FlavorObject10,
        FlavorObject11,
        FlavorObject12,
        FlavorObject13,
        FlavorObject14,
        FlavorObject15,
        FlavorObject16,
        /// <summary>
        /// See note on LootContainerSmallEmpty
        /// </summary>
        LootContainerSmall,
        /// <summary>
        /// This basically translates into loot that the player found, but had some time desync where another entity was ahead of it, thus secured the loot in this instance.
        /// </summary>
        LootContainerSmallEmpty,
        /// <summary>
        /// Disabled terminals sit directly after their enabled kind.
        /// </summary>
        ComputerTerminal_Scavenging,
        ComputerTerminal_Scavenging_Disabled,
        ComputerTerminal_Manufacturing,
        ComputerTerminal_Manufacturing_Disabled,
        Mines,
        Tripwire,
        /// <summary>
        /// Allows the user to repair bots directly adjacent to it.
        /// </summary>
        HullRepairBay,
        /// <summary>
        /// The _Empty kind directly follows its bay.
        /// </summary>
        HullRepairBay_Empty,
        StealthGeneratorBay,
        StealthGeneratorBay_Empty,
        ScienceStation,
        BahamutDevice,
        ConstructionVehicle,
        PartsFabricator,
        PropulsionLab,
        ReactorFabricator,
        Shieldworks,
        RobotFabricationMachine,
        ChaseSequenceCommandComputer,
        RobotCommandComputer,
        LargeFuelDepotTank,
        HumanCryopod,
        ElectricFloor,
        /// <summary>
        /// Runes 1 to 8 are consecutive, so a rune index can be added to ExplosiveRune1.
        /// </summary>
        ExplosiveRune1,
        ExplosiveRune2,
        ExplosiveRune3,
        ExplosiveRune4,
        ExplosiveRune5,
        ExplosiveRune6,
        ExplosiveRune7,
        ExplosiveRune8,
        Switchplate,
        /// <summary>
        /// The second four-tile blockade is declared here, away from the other blockades, so
        /// blockade kinds are not one contiguous range.
        /// </summary>
        Blockade_FourTile2_Rotation0,
        Blockade_FourTile2_Rotation90,
        /// <summary>
        /// Blocks ML and Bots. Shuttle and Drones.
        /// </summary>
        Blockade_OneTile_Rotation0,
        /// <summary>
        /// The one-tile blockades follow the same Rotation0 then Rotation90 pairing.
        /// </summary>
        Blockade_OneTile_Rotation90,
        Blockade_OneTile2_Rotation0,
        Blockade_OneTile2_Rotation90,
        BotSpot,
        BotSpotSpecial,

        /// <summary>
        /// Flavor objects 17 and up are split into several runs, with HumanReactor between 23 and
        /// 24, so arithmetic from FlavorObject1 is only valid within one run.
        /// </summary>
        FlavorObject17,
        FlavorObject18,
        FlavorObject19,
        FlavorObject20,
        FlavorObject21,
        FlavorObject22,
        FlavorObject23,
        /// <summary>
        /// Sits between FlavorObject23 and FlavorObject24, breaking that run.
        /// </summary>
        HumanReactor,
        FlavorObject24,
        FlavorObject25,
        FlavorObject26,
        FlavorObject27,
        FlavorObject28,
        FlavorObject29,
        FlavorObject30,
        FlavorObject31,
        /// <summary>
        /// Teleporter to Teleporter10 are consecutive values.
        /// </summary>
        Teleporter,
        Teleporter2,
        Teleporter3,
        Teleporter4,
        Teleporter5,
        Teleporter6,
        Teleporter7,
        Teleporter8,
        Teleporter9,
        Teleporter10,
        PlayerMines,

        /// <summary>
        /// Another flavor run, not contiguous with FlavorObject31.
        /// </summary>
        FlavorObject32,
        FlavorObject33,
        FlavorObject34,
        FlavorObject35,
        FlavorObject36,
        FlavorObject37,
        FlavorObject38,
        FlavorObject39,

        /// <summary>
        /// RobotDebuffs 1 to 12 are consecutive, with the disabled kind after the last one.
        /// </summary>
        ComputerTerminal_RobotDebuffs,
        ComputerTerminal_RobotDebuffs2,
        ComputerTerminal_RobotDebuffs3,
        ComputerTerminal_RobotDebuffs4,
        ComputerTerminal_RobotDebuffs5,
        ComputerTerminal_RobotDebuffs6,
        ComputerTerminal_RobotDebuffs7,
        ComputerTerminal_RobotDebuffs8,
        ComputerTerminal_RobotDebuffs9,
        ComputerTerminal_RobotDebuffs10,
        ComputerTerminal_RobotDebuffs11,
        ComputerTerminal_RobotDebuffs12,
        ComputerTerminal_RobotDebuffs_Disabled,
        ComputerTerminal_Intel,

        /// <summary>
        /// Another flavor run, separated from FlavorObject39 by the terminal kinds.
        /// </summary>
        FlavorObject40,
        FlavorObject41,
        FlavorObject42,
        FlavorObject43,
        FlavorObject44,
        FlavorObject45,
        FlavorObject46,
        FlavorObject47,

        /// <summary>
        /// Ends the Mission the Player is on.
        /// </summary>
        MissionExit,
        /// <summary>
        /// Can drop parts on it.
        /// </summary>
        LootContainerSmallRare,
        /// <summary>
        /// See note on LootContainerEmpty
        /// </summary>
        LootContainerSmallRareEmpty,
        Blockade_Six_TopLeft3Tiles,
        Blockade_Six_TopLeft5Tiles,
        Blockade_Six_TopLeft3Tiles_Rotate90,
        Blockade_Six_TopLeft5Tiles_Rotate90,
        Traversable_Hallway_BlockadedSouth1,
        Traversable_Hallway_BlockadedSouth2,
        Traversable_Room_BlockadedSouth1,
        Traversable_Room_BlockadedSouth2,
        Mine,
        /// <summary>
        /// Not a tile kind: its value equals the count of members before it, for sizing arrays
        /// indexed by this enum; keep it last.
        /// </summary>
        Length
    } // WorldMapTileType
