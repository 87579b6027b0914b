/*
 * Picks one item at random, with a probability proportional to its weight X.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALRALIX.Utils
{
	public static class DropManager<I>
	{
		public static I GenerateDrop(List<Pair<float, I>> items)
		{
			if (items.Count == 0)
				return default(I);

			//Calculate the sum of weights
			float sum = 0;
			foreach (var item in items)
				sum += item.X;
			
			//Generate drop point
			float sp = Random.Range(0, sum);
			
			//Choose 
			float cur = 0;
			// With weights 1 and 3 the sum is 4; a point of 2.5 passes the running total 1 and
			// falls below 4, so the second item is picked.
			foreach (var item in items)
			{
				cur += item.X;
				if (sp < cur)
					return item.Y;
			}
			
			return items[items.Count - 1].Y;
		}
	}
}
