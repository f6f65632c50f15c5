/*
 * Pairs a text field with a scrollbar so both show one number within minValue to maxValue. The
 * scrollbar works on 0–1 and is mapped linearly; for example, min 0, max 10 and position 0.3 gives
 * 3.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InputScroller : MonoBehaviour
{
    public float minValue;
    public float maxValue = 1;
    public TMP_InputField inputField;
    public Scrollbar scrollbar;
    bool scrollInput = true;

    public void SetValue(float value)
    {
        value = Mathf.Clamp(value, minValue, maxValue);
        inputField.text = value.ToString();
        OnTextUpdated(inputField.text);
    }

    public void OnScrollbarUpdated(float value)
    {
        if(scrollInput)
        {
            value = minValue + value * (maxValue - minValue);
            inputField.text = value.ToString();
        }
    }

    public void OnTextUpdated(string value)
    {
        if(value == "")
        {
            return;
        }
        // Lowering the flag stops the scrollbar change from writing text back into the field while
        // the two are being synced.
        scrollInput = false;
        // Non-empty text must parse as a float.
        float visualValue = (float.Parse(value) - minValue) / (maxValue - minValue);
        scrollbar.value = visualValue;
        scrollInput = true;
    }

    float ConvertScrollValue(float value)
    {
        return minValue + value * (maxValue - minValue);
    }

    public float GetValue()
    {
        if(inputField.text == "")
        {
            return minValue;
        }
        return float.Parse(inputField.text);
    }
}
