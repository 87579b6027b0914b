namespace DS.Model {
  /// <summary>
  /// Byte-backed, so at most 256 values fit.
  /// </summary>
  public enum ExplorableType : byte {
    Room,
    InnerRoom,
    Hall,
    RombHall,
    Junction,
    WideLittleCorridor,
    WideSmallCorridor,
    WidLargeCorridor,
  }
}
