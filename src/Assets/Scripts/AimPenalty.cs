using UnityEngine;

/// <summary>
/// Penalties and thresholds for distance and angles to guide archers' aim
/// </summary>
[System.Serializable]
public class AimPenalty
{
    public float threshold;
    public float multiplier;
    public float perUnitMultiplier;
    public float flatAdditivePenalty;
    public float perUnitAdditivePenalty;

    public AimPenalty(float threshold, float multiplier, float flatAdditivePenalty,
        float perUnitAdditivePenalty, float perUnitMultiplier)
    {
        this.threshold = threshold;
        this.multiplier = multiplier;
        this.flatAdditivePenalty = flatAdditivePenalty;
        this.perUnitAdditivePenalty = perUnitAdditivePenalty;
        this.perUnitMultiplier = perUnitMultiplier;
    }

    /// <summary>
    /// Consider the value and output the multipliers to be applied with it
    /// </summary>
    /// <param name="value">The value to check</param>
    /// <param name="mods">Array of multipliers: [0] being multiplier, [1] additive modifier</param>
    public void CalculatePenalty(float value, float[] mods)
    {
        if (value < threshold)
        {
            return;
        }

        float exceeded = value - threshold;
        mods[0] *= multiplier + perUnitMultiplier * exceeded;
        mods[1] += flatAdditivePenalty + (perUnitAdditivePenalty * exceeded);
    }

    public AimPenalty Copy() {
        return new AimPenalty(threshold, multiplier, flatAdditivePenalty, perUnitAdditivePenalty, perUnitMultiplier);
    }
}
