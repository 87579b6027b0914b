/*
 * Deactivates its own GameObject on a left mouse press while IsClickable is true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class	TutorialScreen : MonoBehaviour
	{
		[SerializeField]
		Image	Fade;
		[SerializeField]
		Image	Balloon;
		[SerializeField]
		Image	Girl;
		[SerializeField]
		Text	Description;
		[SerializeField]
		bool	IsClickable = true;

		void	Update()
		{
			if ((IsClickable == true) && (Input.GetMouseButtonDown(0)))
			{
				gameObject.SetActive(false);
			}
		}
	}

}
