/*
 * A span on the world map, given by a start Position and a Width. It can be compared against a
 * coordinate and is serialised as "width_position" for the string-array constructor to read back.
 */
using System;

namespace AlvoRo.BusinessLogic
{
	public class WorldMapObject
	{
		public WorldMapObject() { }

		public WorldMapObject(int width, int position)
		{
			Width = width;
			Position = position;
		}

		public WorldMapObject(string[] data)
		{
			Width = Convert.ToInt32(data[0]);
			Position = Convert.ToInt32(data[1]);
		}
			
		public int Position { get; protected set; }
		public int Width { get; protected set; }

		/// <summary>
		/// True when the span ends at or before value. Example: Position 100 and Width 60 gives
		/// true for any value of 160 or more.
		/// </summary>
		public bool IsLowerOrEqualThen(int value)
		{
			return value >= Position + Width;
		}

		public bool IsHighterOrEqualThen(int value)
		{
			return value <= Position;
		}
        
        public override string ToString ()
        {
        	return string.Format("{0}_{1}", Width, Position);
        }
	}
}
