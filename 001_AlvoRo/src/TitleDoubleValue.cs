/*
 * Shows a title next to a current value and a next value, read from this object's Text and from
 * its "current" and "next" children. Each setter writes the new text and gives the changed field a
 * brief shrink punch. The punches are staggered by index, so rows animate one after another.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TitleDoubleValue : MonoBehaviour
{
    private Text title;
    private Text current;
    private Text next;

    private int _index;

    public int index
    {
        set
        {
            _index = value;
        }
    }

    void Awake()
    {
        title = GetComponent<Text>();
        current = transform.Find("current").GetComponent<Text>();
        next = transform.Find("next").GetComponent<Text>();

        // Both values start out empty.
        next.text = current.text = string.Empty;
    }

    public void Init(string titleStr, string val1, string val2)
    {
        // An empty title keeps the existing one.
        if (!titleStr.Equals(string.Empty))
        {
            title.text = titleStr;
        }

        current.text = val1;
        next.text = val2;
    }

    public string setTitle
    {
        set
        {
            if (!title.text.Equals(value))
            {
                punch(title);
            }
            if (!value.Equals(string.Empty))
            {
                title.text = value;
            }
        }
    }

    public string setCurrent
    {
        set
        {
            if (!current.text.Equals(value))
            {
                punch(current);
            }

            current.text = value;
        }
    }

    public void extendCurrent()
    {
        // Widens the current field by 5 units on each call, so repeated calls add up.
        current.rectTransform.sizeDelta += new Vector2(5f, 0f);
    }

    public string setNext
    {
        set
        {
            if (!next.text.Equals(value))
            {
                punch(next);
            }

            next.text = value;
            // When the two values are equal, the next value takes on the current value's colour.
            if(next.text.Equals(current.text))
            {
                next.color = current.color;
            }
        }
    }

    private void punch(Text field)
    {
        // Shrinks the field by a tenth and back within 0.1 seconds, after a delay of index/15
        // seconds; for example, index 3 waits 0.2 seconds.
        field.GetComponent<RectTransform>()
        .DOPunchScale(-(Vector3.one / 10f), 0.1f,1,1f)
        .SetTarget(gameObject)
        .SetDelay(_index / 15f);
    }

    private void OnDisable()
    {
        DOTween.Kill(gameObject);
    }

    private void OnDestroy()
    {
        DOTween.Kill(gameObject);
    }

    void Update()
    {
        
    }
}
