/*
 * Keeps inactive GameObjects in a serialized list used as a stack: Get reactivates and removes the
 * last one, or instantiates the prefab when the list is empty, and ReturnObject deactivates an
 * object and pushes it back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALRALIX.Utils
{
	public class ObjectPool : MonoBehaviour
	{
		[SerializeField] private GameObject extendPref;
		[SerializeField] private List<GameObject> objects;

		public GameObject Get ()
		{
			if (objects.Count == 0)
				return ((GameObject)GameObject.Instantiate(extendPref));
			
			GameObject retVal = objects[objects.Count - 1];
			objects.RemoveAt(objects.Count - 1);
			retVal.gameObject.SetActive(true);
			return retVal;
		}

		public void ReturnObject (GameObject go)
		{
			// Only the most recently returned object is checked for a repeat return.
			if (objects.Count > 0 && ReferenceEquals (objects [objects.Count - 1], go))
				Debug.LogError ("Trying to destroy object that is already released to pool.");
			go.gameObject.SetActive(false);
			objects.Add (go);
		}
	}
}
