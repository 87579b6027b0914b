/*
 * Derives from SingletonMonoBehaviour with itself as the type argument and adds nothing.
 */
using UnityEngine;

public class MakeSingleton : SingletonMonoBehaviour<MakeSingleton> {
    
}
