/// <summary>
/// Render queue numbers for materials; Unity draws lower queues before higher ones. The five base
/// values match Unity's built-in Background, Geometry, AlphaTest, Transparent and Overlay queues.
/// Every other constant is an offset from Background, Transparent or Overlay, so the offset sets
/// the draw order within each group. Where constants share a value, the queue does not decide their
/// order.
/// </summary>
public static class CustomRenderQueue
{
  public const int Background = 1000;
  public const int Geometry = 2000;
  public const int AlphaTest = 2450;
  public const int Transparent = 3000;
  public const int Overlay = 4000;
  /// <summary>
  /// Transparent minus one is 2999 and minus two is 2998, so the far sea draws before the far
  /// casino, and both draw before queue-3000 objects.
  /// </summary>
  public const int ResortFarCasino = Transparent - 1;
  public const int ResortFarSea = Transparent - 2;
  /// <summary>
  /// ResortBeachFar and ResortHeadModel are both 1001, so the queue does not put either one ahead
  /// of the other.
  /// </summary>
  public const int ResortBeachFar = Background + 1;
  public const int ResortHeadModel = Background + 1;
  public const int ResortSeaFar = Background + 2;
  public const int ResortCarRoad = Background + 2;
  public const int ResortShibafOpaque = Background + 3;
  public const int ResortRiverOpaque = Background + 4;
  public const int ResortRiverTransparent = Background + 5;
  public const int ResortOku = Background + 7;
  public const int ResortBeach = Background + 7;
  public const int ResortCarShadow = Background + 8;
  public const int ResortWalkingRoad = Background + 9;
  public const int ResortSeaBedBack = Background + 10;
  public const int ResortSeaBedGround = Background + 11;
  public const int ResortBuildingEffect = Transparent + 10;
  public const int ResortSelectedBuilding = Transparent + 2;
  public const int ResortYacht = Transparent;
  public const int ResortFerryPortBoard = Transparent;
  public const int BuildingArrow = Transparent + 1;
  public const int BuildingIcon3D = Transparent + 1;
  public const int BuildingIconEffect = Transparent + 1;
  public const int CasinoReflect = Background + 1;
  public const int CasinoReflect2 = Background + 2;
  public const int CasinoGround = Background + 3;
  public const int CasinoCarpet = Background + 4;
  public const int RouteBgWhite = Background + 1;
  public const int RouteBg = Background + 2;
  public const int RouteBeach = Background + 3;
  public const int RouteSea = Background + 4;
  public const int RouteBuildingShadow = Background + 5;
  public const int RoutePartition = Background + 6;
  public const int RouteRoad = Background + 7;
  /// <summary>
  /// Overlay minus 900 is 3100, above the Transparent-based Route constants, which top out at 3012,
  /// so coins draw after all of them.
  /// </summary>
  public const int RouteCoin = Overlay - 900;
  public const int RouteOther = Transparent + 2;
  public const int RouteGhost = Transparent + 3;
  public const int RouteMy = Transparent + 4;
  public const int RoutePreEffect = Transparent + 5;
  public const int RouteIntersectionIcon = Transparent + 6;
  public const int RouteBusstopIcon = Transparent + 7;
  public const int RouteGhost3DBus = Transparent + 8;
  public const int RoutePostEffect = Transparent + 9;
  public const int RouteFloor = Transparent + 10;
  public const int Route3DBusstop = Transparent + 11;
  public const int RouteWarning = Transparent + 12;
  public const int PutterGolfFloor = Background + 2;
  /// <summary>
  /// At 4000, the highest value here and shared only with Overlay, this draws after every other
  /// constant.
  /// </summary>
  public const int LoadingThumbnail = Overlay;
  public const int WarpChara = Transparent + 20;
}
