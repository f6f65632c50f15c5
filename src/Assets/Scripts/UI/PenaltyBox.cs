/*
 * Syncs ten text inputs with two AimPenalty objects, one for the x axis and one for the y axis.
 * Each axis has five fields: threshold, multiplier, flat additive penalty, per-unit additive
 * penalty and per-unit multiplier. SetTextValues copies the objects' current values into the boxes
 * for display. ApplyInputValues reads the boxes back, x then y. Each box is parsed independently,
 * so one bad entry leaves only its own field as it was.
 */
using UnityEngine;
using TMPro;

public class PenaltyBox : MonoBehaviour
{
    /// <summary>
    /// Named by axis prefix; ApplyInputX reads only the x_ boxes and ApplyInputY only the y_ boxes.
    /// </summary>
    public TMP_InputField x_threshold, y_threshold, x_multiplier, y_multiplier, x_flat, y_flat, x_perAdd, y_perAdd, x_perMult, y_perMult;
    
    /// <summary>
    /// Uses default ToString formatting, so the text can be parsed back by float.TryParse in
    /// ApplyInputX and ApplyInputY.
    /// </summary>
    public void SetTextValues(AimPenalty xPenalty, AimPenalty yPenalty)
    {
        x_threshold.text = xPenalty.threshold.ToString();
        x_multiplier.text= xPenalty.multiplier.ToString();
        x_flat.text = xPenalty.flatAdditivePenalty.ToString();
        x_perAdd.text = xPenalty.perUnitAdditivePenalty.ToString();
        x_perMult.text = xPenalty.perUnitMultiplier.ToString();

        y_threshold.text = yPenalty.threshold.ToString();
        y_multiplier.text = yPenalty.multiplier.ToString();
        y_flat.text = yPenalty.flatAdditivePenalty.ToString();
        y_perAdd.text = yPenalty.perUnitAdditivePenalty.ToString();
        y_perMult.text = yPenalty.perUnitMultiplier.ToString();
    }

    public void ApplyInputValues(AimPenalty xPenalty, AimPenalty yPenalty)
    {
        ApplyInputX(xPenalty);
        ApplyInputY(yPenalty);
    }

    void ApplyInputX(AimPenalty xPenalty)
    {   
        float value;
        // The same value variable is reused for every field; it is assigned only when its own
        // parse succeeds.
        if(float.TryParse(x_threshold.text, out value))
        {
            xPenalty.threshold = value;
        }
        if(float.TryParse(x_multiplier.text, out value))
        {
            xPenalty.multiplier = value;
        }
        if(float.TryParse(x_flat.text, out value))
        {
            xPenalty.flatAdditivePenalty = value;
        }
        if(float.TryParse(x_perAdd.text, out value))
        {
            xPenalty.perUnitAdditivePenalty = value;
        }
        if(float.TryParse(x_perMult.text, out value))
        {
            xPenalty.perUnitMultiplier = value;
        }
    }

    void ApplyInputY(AimPenalty yPenalty)
    {
        float value;
        // Mirrors ApplyInputX field for field, writing to the y-axis object.
        if(float.TryParse(y_threshold.text, out value))
        {
            yPenalty.threshold = value;
        }
        if(float.TryParse(y_multiplier.text, out value))
        {
            yPenalty.multiplier = value;
        }
        if(float.TryParse(y_flat.text, out value))
        {
            yPenalty.flatAdditivePenalty = value;
        }
        if(float.TryParse(y_perAdd.text, out value))
        {
            yPenalty.perUnitAdditivePenalty = value;
        }
        if(float.TryParse(y_perMult.text, out value))
        {
            yPenalty.perUnitMultiplier = value;
        }
    }
}
