/*
 * Numbers the kinds of collection entries as ints, counting up from zero.
 */
namespace DS.Model {
  public enum CollectionElementType : int {
    Mercenarie = 0,
    Monster,
    Weapon,
    Item
  }
}
