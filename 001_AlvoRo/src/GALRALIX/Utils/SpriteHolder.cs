/*
 * Looks up sprites from a serialized list by exact ordinal name, by index or at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALRALIX.Utils
{
	public class SpriteHolder : MonoBehaviour
	{
		[SerializeField] private List<Sprite> sprites;
		
		public bool TryGetSprite(string spriteName, out Sprite sprite)
		{
			// Find returns the first match, so with duplicate names the earliest sprite wins.
			sprite = sprites.Find(s => s.name.Equals(spriteName, StringComparison.Ordinal));
			
			return sprite != null;
		}

		public Sprite GetSprite(String spriteName)
		{
			var sprite = sprites.Find(s => s.name.Equals(spriteName, StringComparison.Ordinal));
			if (sprite == null)
			{
				Debug.LogError("Sprite not found: " + spriteName, this);
			}
			return sprite;
		}

		public Sprite this[int index]
		{
			get
			{
				return index < sprites.Count ? sprites[index] : null;
			}
		}

		public Sprite GetRandomSprite()
		{
			// The integer Range excludes its maximum, so the index stays within the list.
			return sprites.Count == 0 ? null : sprites[UnityEngine.Random.Range(0, sprites.Count)];
		}
	}
}
