/*
 * Holds what one room contains, as a room id, a content type and an id string. It converts that
 * triple to and from a space-separated text form so rooms can be written out and read back.
 */
using System;

namespace DS.Model {
    public class Content {
        public Content(int roomId, Content.CnType type, string contentId) {
            this.RoomId = roomId;
            this.Type = type;
            this.ContentId = contentId;
        }

        public enum CnType : byte {
            Empty = 0,
            Start = 1,
            Finish = 2,
            Ambush = 3,
            Corpse = 4,
            Item = 5,
            Box = 6,
        }

        public int RoomId { get; private set; }
        public CnType Type { get; private set; }
        public string ContentId { get; private set; }

        public void MakeEmpty() {
            this.Type = CnType.Empty;
            this.ContentId = string.Empty;
        }

        public void MakeItem(string nContentId) {
            this.Type = CnType.Item;
            this.ContentId = nContentId;
        }

        public override string ToString() {
            return string.Format("{0} {1} {2}", this.RoomId, (byte)this.Type, this.ContentId);
        }

        /// <summary>
        /// Expects at least three tokens in the order ToString writes them: room id, numeric type,
        /// content id. Convert.ToInt32 throws on non-numeric text, and the enum cast does not
        /// reject numbers outside CnType.
        /// </summary>
        public static Content Parse(string[] source) {
            return new Content(Convert.ToInt32(source[0]), (CnType)Convert.ToInt32(source[1]), source[2]);
        }
    }
}
