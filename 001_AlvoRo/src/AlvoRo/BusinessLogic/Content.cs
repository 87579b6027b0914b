using System;

namespace AlvoRo.BusinessLogic {
	/// <summary>
	/// Content.
	/// </summary>
	public class Content {
		
		/// <summary>
		/// Type.
		/// </summary>
		public enum CnType : byte {
			/// <summary>
			/// Values are written as bytes by ToString and read back by Parse, so reordering or
			/// inserting members changes the meaning of stored data.
			/// </summary>
			Empty = 0,
			Start,
			Finish,
			Ambush,
			Corpse,
			Item,
			Box,
			AmmoTerminal,
			HealTerminal
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AlvoRo.BusinessLogic.Content"/> class.
		/// </summary>
		/// <param name="roomId">Room Id.</param>
		/// <param name="type">Type.</param>
		/// <param name="contentId">Content Id.</param>
		public Content (int roomId, CnType type, string contentId) {
			RoomId 		= roomId;
			Type 		= type;
			ContentId 	= contentId;
		}
		
		/// <summary>
		/// Gets the room id.
		/// </summary>
		/// <value>The room id.</value>
		public int RoomId {
			get; 
			private set;
		}
		
		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>The type.</value>
		public CnType Type {
			get; 
			private set; 
		}
		
		/// <summary>
		/// Gets the content id.
		/// </summary>
		/// <value>The content id.</value>
		public string ContentId {
			get; 
			private set;
		}
		
		/// <summary>
		/// Makes the empty.
		/// </summary>
		public void MakeEmpty() {
			Type 		= CnType.Empty;
			// Cleared to an empty string rather than null, so ToString still ends with a trailing
			// space.
			ContentId 	= string.Empty;
		}
		
		/// <summary>
		/// Makes the item.
		/// </summary>
		/// <param name="nContentId">N content identifier.</param>
		public void MakeItem(string nContentId) {
			Type 		= CnType.Item;
			ContentId 	= nContentId;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="AlvoRo.BusinessLogic.Content"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="AlvoRo.BusinessLogic.Content"/>.</returns>
		public override string ToString ()
		{
			// Format is "room type id" with the type as its number, the inverse of Parse.
			return RoomId + " " + (byte)Type + " " + ContentId;
		}
		
		/// <summary>
		/// Parse the specified source.
		/// </summary>
		/// <param name="source">Source.</param>
		public static Content Parse (string[] source) {
			// Expects exactly the ToString fields already split; the byte cast wraps out-of-range
			// numbers, such as 256 becoming Empty.
			return new Content ( Convert.ToInt32(source[0]), (CnType)(byte)Convert.ToInt32(source[1]), source[2] );
		}
		
	}
	
}
