/*
 * Finds components across a serialized array of GameObjects: GetObject returns the first T found,
 * in array order, or null if none has one.
 */
using UnityEngine;

namespace AlvoRo.Client
{
public class Blackboard : MonoBehaviour
{
    [SerializeField]
    private GameObject [] objects;

    public T GetObject<T>() where T: MonoBehaviour
    {
        foreach (var go in objects)
        {
            var item = go.GetComponent<T>();
            if (item != null)
            {
                return item;
            }
        }
        return null;
    }
}
}
