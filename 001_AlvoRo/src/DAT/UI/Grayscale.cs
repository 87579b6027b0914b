/*
 * Switches the Image on this GameObject between a grayscale shader material and its default
 * material; the material is built lazily from a shader in Resources.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DAT.UI
{
    public class Grayscale : MonoBehaviour
    {
        /// <summary>
        /// Static, so one material is created once and shared by every Grayscale component.
        /// </summary>
        private static Material grayscaleMaterial;
    
        private Image sourceImg;

	    public void activateGrayscale (bool activate)
	    {   
            if (grayscaleMaterial == null)
            {
                grayscaleMaterial = new Material(Resources.Load("Shaders/Grayscale") as Shader);
            }

            if (sourceImg == null)
            {
                sourceImg = GetComponent<Image>();
            }

            sourceImg.GetComponent<Image>().material = (activate) ? grayscaleMaterial : null;
	    }
    } 
}
