/*
 * Maps two typed numbers to two scrollbars in 0..1 and back. SetValues places each bar at its
 * input's fraction of [min, max], and ConvertX and ConvertY turn a bar value into a number in
 * range.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class XYScroller : MonoBehaviour
{
    public float minX;
    public float maxX = 1;
    public float minY;
    public float maxY = 1;
    public TMP_InputField xInput, yInput;
    public Scrollbar xScrollbar, yScrollbar;

    public void SetValues()
    {
        SetScrollbar(xInput, xScrollbar, minX, maxX);
        SetScrollbar(yInput, yScrollbar, minY, maxY);
    }

    void SetScrollbar(TMP_InputField inputField, Scrollbar scrollbar, float minValue, float maxValue)
    {
        float value;
        // Text that isn't a number leaves the bar unchanged; for example, "2" with the range 1..5
        // gives 0.25.
        if(float.TryParse(inputField.text, out value))
        {
            scrollbar.value = (value - minValue) / (maxValue - minValue);
        }
    }

    public float ConvertX(float value)
    {
        return minX + value * (maxX - minX);
    }

    public float ConvertY(float value)
    {
        return minY + value * (maxY - minY);
    }
}
