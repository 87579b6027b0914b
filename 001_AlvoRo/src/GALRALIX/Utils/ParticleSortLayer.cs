/*
 * Puts the renderer of the attached particle system on the "Particles" sorting layer at Start.
 */
using UnityEngine;

namespace GALRALIX.Utils
{
	public class ParticleSortLayer : MonoBehaviour
	{
		private void Start()
		{
			GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Particles";
		}
	}
}
