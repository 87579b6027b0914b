/*
 * Lists the kinds of explorable area, byte-backed, with plain, horizontal and vertical variants of
 * junctions and corridors.
 */
namespace AlvoRo.BusinessLogic {
  public enum ExplorableType : byte {
    Room,
    InnerRoom,
    Hall,
    RombHall,
    Junction,
    WideLittleCorridor,
    WideSmallCorridor,
    WidLargeCorridor,
    CenterHall,
    SemiHall,
    JunctionHoriz,
    JunctionVert,
    WideLittleCorridorHoriz,
    WideLittleCorridorVert,
    WideSmallCorridorHoriz,
    WideSmallCorridorVert,
    WideLargeCorridorHoriz,
    WideLargeCorridorVert,
  }
}
