using UnityEngine;
using DS.Utils;
using UnityEngine.UI;
using DG.Tweening;

namespace DS.UI
{
	// бар, що відображає шанс влучання в юніта
	public class NymericBar : MonoBehaviour 
	{
		[SerializeField] private Image background;
		[SerializeField] private Image icon;
		[SerializeField] private TextV2 value;
		[SerializeField] private SpriteHolder barSpHolder;
		[SerializeField] private SpriteHolder dmgSpHolder;


		// ініціалізація курсору
		//		+ bgName: назва бекграунду курсору
		//		+ val: значення, яке відображати в квадратику
		//		+ valColor: колір значення
		public void Init (string bgName, int val, Color valColor)
		{
			// bgName must name a sprite in barSpHolder. The text-only overloads always hide the
			// icon.
			background.sprite = barSpHolder.GetSprite(bgName);
			value.text = val.ToString();
			value.color = valColor;
			icon.gameObject.SetActive(false);
		} 

		// ініціалізація курсору
		//		+ bgName: назва бекграунду курсору
		//		+ val: значення, яке відображати в квадратику
		//		+ valColor: колір значення
		public void Init (string bgName, string val, Color valColor)
		{
			background.sprite = barSpHolder.GetSprite(bgName);
			value.text = val;
			value.color = valColor;
			icon.gameObject.SetActive(false);
		} 

		// ініціалізація курсору
		//		+ bgName: назва бекграунду курсору
		//		+ iconName: назва іконки
		//		+ val: значення, яке відображати в квадратику
		//		+ valColor: колір значення
		public void Init (string bgName, string iconName, string val, Color valColor) 
		{
			background.sprite = barSpHolder.GetSprite(bgName);
			value.text = val;
			value.color = valColor;
			// Only this overload shows the icon. Its sprite comes from dmgSpHolder, not from
			// barSpHolder.
			icon.gameObject.SetActive(true);
			icon.sprite = dmgSpHolder.GetSprite(iconName);
		} 
	}
}
