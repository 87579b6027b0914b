/*
 * On start, moves this particle system's renderer onto the sorting layer named Particles.
 */
using UnityEngine;

namespace AlvoRo {
    public class ParticleSortLayer : MonoBehaviour {
        void Start () {
            GetComponent<ParticleSystem> ().GetComponent<Renderer>().sortingLayerName = "Particles";
        }
    }
}
