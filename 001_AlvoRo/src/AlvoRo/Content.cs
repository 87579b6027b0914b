/*
 * Represents what a room holds as a room id, a content kind and a content id string, and converts
 * it to and from space-separated text.
 */
namespace AlvoRo
{
	public class Content
	{
		public Content(int roomId, CnType type, string contentId)
		{
            RoomId = roomId;
            Type = type;
            ContentId = contentId;
		}

		public int RoomId { get; private set; }
        public CnType Type { get; private set; }
		public string ContentId { get; private set; }	

        /// <summary>
        /// Only the type and id change; RoomId stays fixed once constructed.
        /// </summary>
        public void MakeEmpty()
        {
            Type = CnType.Empty;
            ContentId = string.Empty;
        }

        public void MakeItem(string nContentId)
        {
            Type = CnType.Item;
            ContentId = nContentId;
        }

        public override string ToString()
        {
            // Writes the enum as its numeric byte, so room 4 holding an Item "sword" gives "4 5
            // sword", which Parse reads back once split.
            return RoomId + " " + (byte)Type + " " + ContentId;
        }

        /// <summary>
        /// Expects at least three fields; a non-numeric room id or type makes Convert.ToInt32
        /// throw.
        /// </summary>
        public static Content Parse(string[] source)
        {
            int roomId = System.Convert.ToInt32(source[0]);
            CnType type = (CnType)(byte)System.Convert.ToInt32(source[1]);
            string contentId = source[2];
            return new Content(roomId, type, contentId);
        }

        public enum CnType : byte
        {
            Empty = 0,

            Start = 1,
            Finish = 2, 

            Ambush = 3,
            Corpse = 4,
            Item = 5,
            Box = 6,
            AmmoTerminal = 7,
            HealTerminal = 8,
        }
    }
}
