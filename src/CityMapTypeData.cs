/*
 * Generates a city map for one map type and holds that type's display data in a static lookup
 * filled once by Initialize. GenerateMap first sorts the node types it must seed into priority
 * lists. LoadXml then builds the node graph from the type's XML file. GenerateMap next picks an H7
 * node as HQ and measures every node's hop distance from it. Helper_ActuallyAssignNodeTypes then
 * places each list in a fixed order onto nodes that are still None, so earlier lists get first
 * choice. All steps share World.Instance.AllCityMapNodes and the scratch fields on each node.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


/// <summary>
/// Game balance information that can be customized in a file.
/// </summary>
public class CityMapTypeData
{
  public CityMapType MapType;
  public string Name, Description;
  public IGameImage Background, Thumbnail;
  public string XmlFilename;

  public CityMapTypeData( CityMapType TileType )
  {
    this.MapType = TileType;
    // Only None, Length and PortCity pass this switch; any other value throws before the type is
    // added to MapTypeList or loads text and images.
    switch ( MapType )
    {
      case CityMapType.None:
      case CityMapType.Length:
        break;
      case CityMapType.PortCity:
        break;
      default:
        throw new Exception( "CityMapTypeData.ctor: no switch case defined for MapType '" + MapType.ToString() + "'!" );
    }
    MapTypeList.Add( MapType );

    this.Name = Language.Current.GetValue( "CityMapType_Name_" + MapType.ToString() );
    this.Description = Language.Current.GetValue( "CityMapType_Desc_" + MapType.ToString() );
    this.Background = Game.Instance.LoadImage( "CityMap/" + MapType.ToString(), 128, CompressionType.None,
      UnityEngine.TextureWrapMode.Clamp );
    this.Thumbnail = Game.Instance.LoadImage( "CityMap/" + MapType.ToString() + "Thumbnail", 128,
      CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
    // The enum name fills the path, so PortCity gives CurrentDirectory +
    // "Images/CityMap/PortCity.xml", which LoadXml reads.
    XmlFilename = Configuration.CurrentDirectory + "Images/CityMap/" + MapType + ".xml";
  }

  /// <summary>
  /// Runs various functions to set up data before game start.
  /// </summary>
  public static void Initialize()
  {
    // HasInitialized makes repeat calls no-ops, so Lookup is built once.
    if ( HasInitialized )
      return;
    HasInitialized = true;



    // Only slots from PortCity up to but not including Length are filled; Lookup slots for lower
    // values stay null.
    for ( CityMapType i = CityMapType.PortCity; i < CityMapType.Length; i++ )
      Lookup[(int)i] = new CityMapTypeData( i );
  }
  public void PreloadAllImages()
  {
  }

  /// <summary>
  /// The caller must have run Initialize and filled World.Instance.AllExoPods. The node graph comes
  /// from LoadXml inside this method.
  /// </summary>
  public void GenerateMap( MersenneTwister Random )
  {
    //Exo pods
    List<GameEntityType> typesThatHaveUpgrades = new List<GameEntityType>();
    // count is reused as the loop variable by several loops below.
    int count = 0;
    GameEntityTypeData geTypeData;
    // This gathers the distinct chassis types that can upgrade; each Bahamut node later gets one
    // of them.
    for ( count = 0; count < World.Instance.AllExoPods.Count; count++ )
    {
      geTypeData = World.Instance.AllExoPods[count].ChassisTypeData;
      if (typesThatHaveUpgrades.Contains( geTypeData.Type ))
        continue;
      if ( geTypeData.UpgradesIntoType == GameEntityType.None )
        continue;
      typesThatHaveUpgrades.Add( geTypeData.Type );
    }


    //City Map Nodes
    List<CityMapNodeType> pickBestGraphDisrupting =
      new List<CityMapNodeType>();
    List<CityMapNodeType> pickCriticalNode = new List<CityMapNodeType>();
    List<CityMapNodeType> pickMustNotBeNearCritical =
      new List<CityMapNodeType>();
    List<CityMapNodeType> pickRandom = new List<CityMapNodeType>();
    List<CityMapNodeType> pickMustBeAwayFromHQ =
      new List<CityMapNodeType>();
    // Each node type lands in exactly one list, checked in order: graph-disrupting, critical, not
    // next to critical, away from HQ, then random. A type with more than one flag goes to the
    // first list it matches.
    for ( CityMapNodeType nodeType = CityMapNodeType.HomeCommand;
      nodeType < CityMapNodeType.Length; nodeType++ )
    {
      CityMapNodeTypeData nodeTypeData = CityMapNodeTypeData.Lookup[(int)nodeType];
      int nodeTypeCount = nodeTypeData.AlwaysSeedThisManyOfThisNodeType;
      // The number of Bahamut nodes comes from the upgradeable chassis count, not from the type's
      // seeding count.
      if ( nodeTypeData.Type == CityMapNodeType.Bahamut )
        nodeTypeCount = typesThatHaveUpgrades.Count;
      for ( count = 0; count < nodeTypeCount; count++ )
      {
        if ( nodeTypeData.ShouldBeSeededToBestDisruptTheGraph )
          pickBestGraphDisrupting.Add( nodeType );
        else
          if ( nodeTypeData.IsCritical )
            pickCriticalNode.Add( nodeType );
          else
            if ( nodeTypeData.MayNotSeedNextToCritical )
              pickMustNotBeNearCritical.Add( nodeType );
            else
              if ( nodeTypeData.MayNotSeedNextToHomeNode )
                pickMustBeAwayFromHQ.Add( nodeType );
              else
                pickRandom.Add( nodeType );
      }
      if ( nodeTypeData.Type == CityMapNodeType.Bahamut )
      {
        // This tops the Bahamut count up to four with Blockades. For example, 1 upgradeable type
        // gives 1 Bahamut and 3 Blockades; 4 or more adds none.
        if ( nodeTypeCount < 4 )
          for ( count = nodeTypeCount; count < 4; count++ )
            pickMustBeAwayFromHQ.Add( CityMapNodeType.Blockade );
      }
    }
    // 40 extra picks drawn with repeats from the CommonFrequent category fill the rest of the map.
    int afterwards = 40;
    List<CityMapNodeTypeData> seedingNormal =
      CityMapNodeTypeData.TypesBySeedingCategory[(int)MissionSeedingCategory.CommonFrequent];
    for ( count = 0; count < afterwards; count++ )
      pickRandom.Add( seedingNormal[Random.Next( 0, seedingNormal.Count )].Type );
    // Each list goes through three passes of Configuration.Randomize with the same generator, so
    // the same seed gives the same order.
    for ( count = 0; count < 3; count++ )
    {
      Configuration.Randomize<CityMapNodeType>( pickBestGraphDisrupting, Random );
      Configuration.Randomize<CityMapNodeType>( pickCriticalNode, Random );
      Configuration.Randomize<CityMapNodeType>( pickMustNotBeNearCritical, Random );
      Configuration.Randomize<CityMapNodeType>( pickMustBeAwayFromHQ, Random );
      Configuration.Randomize<CityMapNodeType>( pickRandom, Random );
    }




    // Load up All City Map Nodes
    LoadXml();

    CityMapNode HQOfWhiteWalls = null;
    List<CityMapNode> validWhiteWallsNodes = new List<CityMapNode>();
    // The HQ must have at least four neighbors. At least one such node must exist after LoadXml,
    // or there is nothing to pick.
    for ( count = 0; count < World.Instance.AllCityMapNodes.Count; count++ )
    {
      CityMapNode checkNode = World.Instance.AllCityMapNodes[count];
      if ( checkNode.GetNeighborCount() < 4 )
        continue;
      validWhiteWallsNodes.Add( checkNode );
    }
    CityMapNode whiteWallsNode = validWhiteWallsNodes[Random.Next( 0, validWhiteWallsNodes.Count )];
    whiteWallsNode.TypeData = CityMapNodeTypeData.Lookup[(int)CityMapNodeType.H7];
    whiteWallsNode.SetBounds();
    HQOfWhiteWalls = whiteWallsNode;

    // -1 marks a node not yet reached. Nodes not connected to the HQ keep -1 after the search.
    for ( count = 0; count < World.Instance.AllCityMapNodes.Count; count++ )
      World.Instance.AllCityMapNodes[count].DuringMapgen_DistanceToHQ = -1;
    List<CityMapNode> listOfNodesToCheck = new List<CityMapNode>();
    HQOfWhiteWalls.DuringMapgen_DistanceToHQ = 0;
    listOfNodesToCheck.Add( HQOfWhiteWalls );
    int i;
    // Breadth-first search: the list grows while it is walked, so each node gets the fewest hops
    // from the HQ the first time it is reached.
    for ( i = 0; i < listOfNodesToCheck.Count; i++ )
    {
      CityMapNode nodeToCheck = listOfNodesToCheck[i];
      for ( count = 0; count < nodeToCheck.GetNeighborCount(); count++ )
      {
        CityMapNode neighborNode = nodeToCheck.GetNeighborByIndex( count );
        if ( neighborNode.DuringMapgen_DistanceToHQ >= 0 )
          continue;
        neighborNode.DuringMapgen_DistanceToHQ =
          nodeToCheck.DuringMapgen_DistanceToHQ + 1;
        listOfNodesToCheck.Add( neighborNode );
      }
    }
    // The order matters because each call fills only nodes still of type None. Blockade scoring
    // goes first; critical types need distance above 3; not-near-critical types also need all
    // neighbors still None; random types have no limits.
    Helper_ActuallyAssignNodeTypes( Random, pickBestGraphDisrupting, false, true, false, 0 );
    Helper_ActuallyAssignNodeTypes( Random, pickCriticalNode, false, false, true, 3 );
    Helper_ActuallyAssignNodeTypes( Random, pickMustNotBeNearCritical, true, false, true, 1 );
    Helper_ActuallyAssignNodeTypes( Random, pickMustBeAwayFromHQ, false, false, true, 1 );
    Helper_ActuallyAssignNodeTypes( Random, pickRandom, false, false, false, 0 );

    int exoNum = 0;
    // Bahamut nodes take the upgradeable types in node-list order, one each.
    for ( i = 0; i < World.Instance.AllCityMapNodes.Count; i++ )
    {
      CityMapNode checkNode = World.Instance.AllCityMapNodes[i];
      if ( checkNode.TypeData.Type != CityMapNodeType.Bahamut )
        continue;
      checkNode.UpgradesExoType = typesThatHaveUpgrades[exoNum++];
    }
  }

  /// <summary>
  /// For each type in the list, this collects the None nodes that pass the filters, optionally
  /// narrows them by blockade score, and sets one picked at random. If a type finds no candidate,
  /// the method returns and the remaining types in the list are not placed.
  /// </summary>
  private static void Helper_ActuallyAssignNodeTypes( MersenneTwister Random, List<CityMapNodeType> nodeTypeList,
    bool AvoidAnythingAdjacentToANonNode, bool UseBlockadeSeedingLogic, bool SeedAwayFromHQAndSelf, int DistanceToMaintainFromHQAndSelf )
  {
    List<CityMapNode> goodNodesToSeedTo = new List<CityMapNode>();
    for ( int i = 0; i < nodeTypeList.Count; i++ )
    {
      CityMapNodeTypeData nodeTypeData =
        CityMapNodeTypeData.Lookup[(int)nodeTypeList[i]];
      goodNodesToSeedTo.Clear();
      for ( int j = 0; j < World.Instance.AllCityMapNodes.Count; j++ )
      {
        CityMapNode checkNode = World.Instance.AllCityMapNodes[j];
        if ( checkNode.TypeData.Type != CityMapNodeType.None )
          continue; // don't overwrite
        // A node is skipped if any neighbor already has a type other than None, so only nodes
        // surrounded by None neighbors stay.
        if ( AvoidAnythingAdjacentToANonNode )
        {
          bool isValid = false;
          for ( int k = 0; k < checkNode.GetNeighborCount(); k++ )
          {
            CityMapNode neighbor = checkNode.GetNeighborByIndex( k );
            if ( neighbor.TypeData.Type == CityMapNodeType.None )
              continue;
            isValid = true;
            break;
          }
          if ( isValid )
            continue;
        }
        // Unreached nodes (-1) also fail this check when the flag is set.
        if ( SeedAwayFromHQAndSelf && checkNode.DuringMapgen_DistanceToHQ <= DistanceToMaintainFromHQAndSelf )
          continue; // try to keep some distance from the HQ
        // A maximum of 0 or less means no limit. A node with distance -1 always passes this check.
        if ( nodeTypeData.MaximumDistanceToAllBetweenHQAndSelf > 0 &&
          checkNode.DuringMapgen_DistanceToHQ > nodeTypeData.MaximumDistanceToAllBetweenHQAndSelf )
          continue;
        goodNodesToSeedTo.Add( checkNode );
      }
      if ( goodNodesToSeedTo.Count <= 0 )
        return; // cannot win

      //blockade logic
      //before we figure out where to plant it, figure out if it meets the blockade criteria
      if ( UseBlockadeSeedingLogic )
      {
        //Starting
        CityMapNode originNode = null;
        // The last node with IsHQNode becomes the origin. Without one, this type is skipped and
        // not placed.
        for ( int j = 0; j < World.Instance.AllCityMapNodes.Count; j++ )
        {
          CityMapNode findNode = World.Instance.AllCityMapNodes[j];
          if ( findNode.TypeData.IsHQNode )
            originNode = findNode;
        }
        if ( originNode == null )
          continue;

        // Each candidate is turned into a Blockade for a moment and scored by comparing two
        // distance floods from the origin.
        int mostDistance = 0;
        for ( int j = 0; j < goodNodesToSeedTo.Count; j++ )
        {
          CityMapNode checkNode = goodNodesToSeedTo[j];
          checkNode.TypeData = CityMapNodeTypeData.Lookup[(int)CityMapNodeType.Blockade];

          int k;
          for ( k = 0; k < World.Instance.AllCityMapNodes.Count; k++ )
          {
            CityMapNode tempNode = World.Instance.AllCityMapNodes[k];
            tempNode.WorkingDistance = -1;
            tempNode.WorkingDistance2 = -1;
          }

          BionicCityMapPathfinder.Instance.WriteDistanceFloodFor( originNode, -1, false );
          // Each result entry is one flood step, so a node's step index becomes its distance.
          for ( k = 0; k < BionicCityMapPathfinder.Instance.LastWrittenDistanceFloodResult.Count; k++ )
          {
            List<CityMapNode> nodeList = BionicCityMapPathfinder.Instance.LastWrittenDistanceFloodResult[k];
            for ( int l = 0; l < nodeList.Count; l++ )
              nodeList[l].WorkingDistance = k;
          }

          BionicCityMapPathfinder.Instance.WriteDistanceFloodFor( originNode, -1, true );
          for ( k = 0; k < BionicCityMapPathfinder.Instance.LastWrittenDistanceFloodResult.Count; k++ )
          {
            List<CityMapNode> nodeList = BionicCityMapPathfinder.Instance.LastWrittenDistanceFloodResult[k];
            for ( int l = 0; l < nodeList.Count; l++ )
              nodeList[l].WorkingDistance2 = k;
          }

          // Nodes reached by both floods add how much later they appear in the second flood: step
          // 3 in the first and step 5 in the second adds 2. Nodes reached earlier in the second
          // flood add nothing.
          checkNode.WorkingInt = 0;
          for ( k = 0; k < World.Instance.AllCityMapNodes.Count; k++ )
          {
            CityMapNode tempNode = World.Instance.AllCityMapNodes[k];
            if ( tempNode.WorkingDistance < 0 || tempNode.WorkingDistance2 < 0 )
              continue;
            int diff = tempNode.WorkingDistance2 - tempNode.WorkingDistance;
            if ( diff < 0 )
              continue;
            checkNode.WorkingInt += diff;
          }
          if ( mostDistance < checkNode.WorkingInt )
            mostDistance = checkNode.WorkingInt;
          // Candidates were None to begin with, so this undoes the trial Blockade before the next
          // candidate is scored.
          checkNode.TypeData = CityMapNodeTypeData.Lookup[(int)CityMapNodeType.None];
        }

        //Cleanup of max-distance ones
        for ( int j = goodNodesToSeedTo.Count - 1; j >= 0; j-- )
        {
          // Only candidates that tie for the highest score remain. If every score is 0, none are
          // removed.
          CityMapNode checkNode = goodNodesToSeedTo[j];
          if ( checkNode.WorkingInt < mostDistance )
            goodNodesToSeedTo.RemoveAt( j );
        }
      }



      // SetBounds runs only on the final pick, not on the trial Blockades.
      CityMapNode winningNode = goodNodesToSeedTo[Random.Next( 0, goodNodesToSeedTo.Count )];
      winningNode.TypeData = nodeTypeData;
      winningNode.SetBounds();
    }
  }


  /// <summary>
  /// Fills the shared WorkingNodesInRange with the origin and every node within Range hops, and
  /// sets each one's WorkingDistance. Range 0 gives only the origin; Range 1 adds its direct
  /// neighbors.
  /// </summary>
  public static void FillWorkingNodesInRange( CityMapNode OriginNode, int Range )
  {
    if ( OriginNode == null )
      return;
    CityMapNode node;
    for ( int i = World.Instance.AllCityMapNodes.Count - 1; i >= 0; i-- )
    {
      node = World.Instance.AllCityMapNodes[i];
      node.WorkingDistance = -1;
      node.WorkingHasBeenChecked = false;
    }
    node = OriginNode;
    WorkingNodesInRange.Clear();
    node.WorkingDistance = 0;
    WorkingNodesInRange.Add( node );
    for ( int i = 0; i < WorkingNodesInRange.Count; i++ )
    {
      node = WorkingNodesInRange[i];
      // Breadth-first order means distances never go down along the list, so once one node reaches
      // Range, none left need expanding. Nodes at exactly Range are still included.
      if ( node.WorkingDistance >= Range )
        break;
      for ( int j = 0; j < node.GetNeighborCount(); j++ )
        CheckNodeToAddToWorkingNodesInRange( node.GetNeighborByIndex( j ), node.WorkingDistance + 1 );
    }
  }
  private static void CheckNodeToAddToWorkingNodesInRange( CityMapNode NodeToAddToRange, int CurrentDist )
  {
    if ( NodeToAddToRange == null )
      return;
    if ( NodeToAddToRange.WorkingHasBeenChecked )
      return;
    // A node is added only the first time it is reached. Later visits can only lower its stored
    // distance.
    if ( NodeToAddToRange.WorkingDistance < 0 ||
      NodeToAddToRange.WorkingDistance > CurrentDist )
    {
      if ( NodeToAddToRange.WorkingDistance < 0 )
      {
        if ( !WorkingNodesInRange.Contains( NodeToAddToRange ) )
          WorkingNodesInRange.Add( NodeToAddToRange );
      }
      NodeToAddToRange.WorkingDistance = CurrentDist;
    }
  }
  private void LoadXml()
  {
    // A missing file returns with no nodes created and no error logged.
    if ( !File.Exists( XmlFilename ) )
      return;

    XmlDocument xmlDoc = null;
    XmlElement xmlRoot = null;
    try
    {
      xmlDoc = new XmlDocument();
      // With no resolver, Load does not fetch external DTDs or entities the file refers to.
      xmlDoc.XmlResolver = null;
      xmlDoc.Load( XmlFilename );
      xmlRoot = xmlDoc.DocumentElement;
    }
    catch ( Exception ex )
    {
      // Parse failures are written to CityMapScriptErrors.txt and stop loading; nodes are not
      // created.
      Configuration.WriteToErrorFile( "CityMapScriptErrors.txt", "Error Opening file: " + ex, XmlFilename );
      return;
    }
    if ( xmlRoot == null )
    {
      Configuration.WriteToErrorFile( "CityMapScriptErrors.txt", "Missing root xml element in file",
        XmlFilename );
      return;
    }

    ProcessLoadedXml( xmlRoot );
  }
  protected void ProcessLoadedXml( XmlElement Root )
  {
    XmlNodeList xmlRoot = Root.ChildNodes;
    XmlNode node;
    Dictionary<string, CityMapNode> dictNodes = new Dictionary<string, CityMapNode>();
    // Child elements are handled in file order, so a "con" must come after both of its "node" ids.
    for ( int i = 0; i < xmlRoot.Count; i++ )
    {
      node = xmlRoot[i];
      switch ( node.Name )
      {
        case "#comment":
          continue;// skip the nodes we're not using
        case "node":
          ProcessNode( dictNodes, node );
          break;
        case "con":
          ProcessConnection( dictNodes, node );
          break;
        default:
          // Any child name other than a comment, "node" or "con" throws and stops map loading.
          throw new Exception( "Unknown particle pattern node name '" +
            node.Name + "'" );
      }
    }
  }
  private void ProcessNode( Dictionary<string, CityMapNode> dictNodes, XmlNode Node )
  {
    // "loc" must hold integers like "120,45", which places the node at (120,45). A missing
    // attribute or a non-number throws.
    string[] loc = Node.Attributes["loc"].Value.Split( new char[] { ',' } );
    CityMapNode nodeObject = PlaceNode(
      ZenmevelPoint.Create( Convert.ToInt32( loc[0] ), Convert.ToInt32( loc[1] ) ),
      CityMapNodeType.None );
    // The node already exists before the id is registered, so a duplicate id throws only after a
    // second node has been created.
    try
    {
      dictNodes.Add( Node.Attributes["id"].Value, nodeObject );
    }
    catch (Exception e)
    {
      throw new Exception( "Node " + Node.Attributes["id"].Value + " already in list.  " + e);
    }
  }
  private void ProcessConnection( Dictionary<string, CityMapNode> dictNodes, XmlNode Node )
  {
    // Valid is set when either end is missing. Both missing ends are logged before the link is
    // skipped.
    bool Valid = false;
    if ( !dictNodes.ContainsKey( Node.Attributes["a"].Value ) )
    {
      ZenmevelDebugging.ZenmevelDebugLogSingleLine(
        "City map node " + Node.Attributes["a"].Value + " not found, but was attempted to have a link to it!",
        Verbosity.Displayed );
      Valid = true;
    }
    if ( !dictNodes.ContainsKey( Node.Attributes["b"].Value ) )
    {
      ZenmevelDebugging.ZenmevelDebugLogSingleLine(
        "City map node " + Node.Attributes["b"].Value + " not found, but was attempted to have a link to it!",
        Verbosity.Displayed );
      Valid = true;
    }
    if ( Valid )
      return; // someething missing
    CityMapNode a = dictNodes[Node.Attributes["a"].Value];
    CityMapNode b = dictNodes[Node.Attributes["b"].Value];
    // Only a.AddNeighbor(b) is called here. Whether the link also shows from b depends on
    // AddNeighbor.
    a.AddNeighbor( b );
  }

  public CityMapNode PlaceNode( ZenmevelPoint Location, CityMapNodeType NodeType )
  {
    // Nodes from XML start as None, and the seeding steps give them types later.
    CityMapNode node =
      CityMapNode.CreateNewOnServerOnly( NodeType, Location );
    return node;
  }

  /// <summary>
  /// Links the single closest pair between the two lists. On ties the first pair found wins, and if
  /// either list is empty nothing is linked.
  /// </summary>
  private void Helper_ConnectNodeLists( List<CityMapNode> First, List<CityMapNode> Second )
  {
    CityMapNode winningFirst = null;
    CityMapNode winningSecond = null;
    int winningDist = 0;
    for ( int i = 0; i < First.Count; i++ )
    {
      CityMapNode firstNode = First[i];
      for ( int j = 0; j < Second.Count; j++ )
      {
        CityMapNode secondNode = Second[j];
        int testDist = Mat.DistanceBetweenPoints( firstNode.Location, secondNode.Location );
        if ( winningFirst == null || testDist < winningDist )
        {
          winningFirst = firstNode;
          winningSecond = secondNode;
          winningDist = testDist;
        }
      }
    }
    if ( winningFirst != null && winningSecond != null )
      winningFirst.AddNeighbor( winningSecond );
  }


  /// <summary>
  /// Indexed by (int)CityMapType and sized to Length, so every enum value below Length has a slot.
  /// </summary>
  public static CityMapTypeData[] Lookup = new CityMapTypeData[(int)CityMapType.Length];
  public static List<CityMapType> MapTypeList = new List<CityMapType>();
  private static bool HasInitialized = false;


  /// <summary>
  /// Shared scratch output of FillWorkingNodesInRange, cleared and refilled on each call.
  /// </summary>
  public static List<CityMapNode> WorkingNodesInRange = new List<CityMapNode>();
}
