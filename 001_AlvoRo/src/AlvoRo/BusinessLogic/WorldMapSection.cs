/*
 * Extends a map span with background and station ids. ToString writes
 * "background_station_width_position", in the same field order the string-array constructor reads.
 */
using System;

namespace AlvoRo.BusinessLogic
{
    public class WorldMapSection : WorldMapObject
    {
		public const int SmallBackgroundId = 0;
		public const int MaxBackgroundId = 7;
		public const int MinStationId = 1;
		public const int MaxStationId = 7;

        public WorldMapSection(int backgroundId, int stationId, int width, int position) : base(width, position)
        {
            this.BackroundId = backgroundId;
            this.StationId = stationId;
        }

		/// <summary>
		/// Relies on the parameterless base constructor, then fills the inherited fields through
		/// their protected setters.
		/// </summary>
		public WorldMapSection(string[] data)
		{
			BackroundId = Convert.ToInt32(data[0]);
			StationId = Convert.ToInt32(data[1]);
			Width = Convert.ToInt32(data[2]);
			Position = Convert.ToInt32(data[3]);
		}
		
		public int BackroundId { get; private set; }
		public int StationId { get; private set; }
		
		public override string ToString ()
		{
        	return string.Format("{0}_{1}_{2}_{3}", BackroundId, StationId, Width, Position);
		}
	}
}
