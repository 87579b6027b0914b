/*
 * Keeps a scene object alive across scene loads and returns the first component of the requested
 * type among its assigned objects, or null.
 */
using UnityEngine;

namespace AlvoRo
{
	public class Blackboard : MonoBehaviour
	{
		[SerializeField]
		GameObject[] objects;

		

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		public T GetObject<T>() where T:MonoBehaviour
		{
			foreach (var item in objects)
			{
				T i = item.GetComponent<T>();
				if (i != null)
				{
					return i;
				}
			}
			return null;
		}
	}
}
