/*
 * Keeps a list of distinct (element type, text) pairs in memory. The list is filled from
 * PlayerPrefs when the singleton is built, and written back after each new addition. The whole
 * list is stored as one space-joined string of "number*text" items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DS.Model
{
	public class Collections : Singleton<Collections>
	{
		private List<Pair<CollectionElementType, string>> allElements;
		
		public Collections()
		{
			this.Init();
			this.Load();
		}
		
		public IEnumerable<Pair<CollectionElementType, string>> GetAll()
		{
			return this.allElements;
		}

		/// <summary>
		/// A pair that matches an existing one by both type and text is ignored. Duplicates
		/// therefore never reach the list or storage, and only a real addition calls Save.
		/// </summary>
		public void AddElement(CollectionElementType tp, string cont)
		{
			foreach (var el in allElements)
			{
				if (el.X == tp && el.Y == cont)
					return;
			}
			
			this.allElements.Add(new Pair<CollectionElementType, string>(tp, cont));
			this.Save();
		}

		private void Init()
		{
			this.allElements = new List<Pair<CollectionElementType, string>>();
		}

		private void Save()
		{
			// Rewrites the whole list each time; for example, type 2 with "sword" and type 0 with
			// "gem" are stored as "2*sword 0*gem".
			PlayerPrefs.SetString("Collections.data", string.Join(" ", this.allElements.Select(e => string.Concat((int)e.X, "*", e.Y)).ToArray()));
		}

		private void Load()
		{
			var data = PlayerPrefs.GetString("Collections.data", string.Empty);

			if (string.IsNullOrEmpty(data))
				return;
			
			var parts = data.Split(' ');
			
			foreach (var part in parts)
			{
				var elementData = part.Split('*');
				// Only text without spaces or asterisks round-trips, because those two characters
				// are the item and field separators.
				allElements.Add(new Pair<CollectionElementType, string>((CollectionElementType)Convert.ToInt32(elementData[0]), elementData[1]));
			}
		}
	}
}
