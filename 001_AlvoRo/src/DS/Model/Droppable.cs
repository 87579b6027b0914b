/*
 * Immutable pairing of a rarity level with a float weight; this class does not itself interpret
 * the weight.
 */
namespace DS.Model
{
	public class Droppable
	{
		public readonly float Weight;
		public readonly Rarity RarType;
		
		public Droppable(Rarity rarity, float weight)
		{
			this.RarType = rarity;
			this.Weight = weight;
		}

		public enum Rarity : byte
		{
			Common = 0,
			Rare = 1
		}
	}
}
