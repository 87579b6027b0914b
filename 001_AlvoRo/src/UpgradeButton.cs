/*
 * Wraps a button with a text label and a side icon, found on Awake; it needs a child named "Icon"
 * and Image, Text and Button components. setText moves the icon so it follows the label's width,
 * and enable turns both the Button's interactable flag and the component on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeButton : MonoBehaviour
{

    private Image icon;
    private Image image;
    private Text text;
    private Button button;

    void Awake()
    {
        image = GetComponent<Image>();
        icon = transform.Find("Icon").GetComponent<Image>();
        text = GetComponentInChildren<Text>();
        button = GetComponent<Button>();
    }

    public void enableIcon(bool toEnable)
    {
        icon.gameObject.SetActive(toEnable);
    }

    public void setText(string txt)
    {
        text.text = txt;
        RectTransform iconRect = icon.GetComponent<RectTransform>();
        float length = text.preferredWidth / 2;
        // The icon goes half the text's preferred width plus 3 units along X, e.g. a preferred
        // width of 80 gives x = 43, while its Y stays the same.
        iconRect.anchoredPosition = new Vector2(length + 3, iconRect.anchoredPosition.y);
    }

    public string getText()
    {
        return text.text;
    }

    private int CalculateLengthOfMessage(string message)
    {
        int totalLength = 0;

        Font myFont = text.font;
        CharacterInfo characterInfo = new CharacterInfo();

        char[] arr = message.ToCharArray();

        foreach (char c in arr)
        {
            myFont.GetCharacterInfo(c, out characterInfo, text.fontSize, text.fontStyle);
            totalLength += characterInfo.advance;
        }

        return totalLength;
    }

    public void enable(bool toEnable)
    {
        button.interactable = button.enabled = toEnable;
    }

    public void setSprite(Sprite sprite)
    {
        image.sprite = sprite;
    }

    void Update()
    {

    }
}
