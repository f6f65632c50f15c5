/*
 * Decides whether a shot punctures armour by comparing its velocity with a threshold read from a
 * flat table. The table holds one 25-entry block per projectile mass setting, each with five angle
 * rows of five thickness columns, and the helpers sum those offsets.
 */
using UnityEngine;

public static class PunctureCalculator
{
    private static int GetAngleIndex(float angle)
    {
        // Angle in 10-unit steps, capped at 4, times row width 5: angle 23 gives 2.3, rounds to 2,
        // index 10.
        return Mathf.RoundToInt(Mathf.Min(angle / 10f, 4)) * 5;
    }

    private static int GetThicknessIndex(float thickness)
    {
        // Thickness above 1, clamped to 0..1, spread over columns 0 to 4: thickness 1.6 gives 2.
        return Mathf.RoundToInt(Mathf.Min(Mathf.Max(0, thickness - 1), 1) * 4);
    }

    private static int GetMassIndex()
    {
        return SimulationSettings.Instance.archerFormationSettings.projectileMassIndex * 25;
    }

    public static float GetPunctureThreshold(float armourThickness, float attackAngle)
    {
        // No armour means a zero threshold, so any non-negative velocity punctures.
        if (armourThickness <= 0) return 0;
        int index = GetMassIndex() + GetAngleIndex(attackAngle) + GetThicknessIndex(armourThickness);
        return punctureThresholds[index];
    }

    public static bool EvaluateShot(float attackAngle, float attackVelocity, float armourThickness)
    {
        float threshold = GetPunctureThreshold(armourThickness, attackAngle);
        return attackVelocity >= threshold;
    }

    static float[] punctureThresholds = { 0.0f, 0.0f, 0.0f, 100.0f, 100.0f, 0.0f, 0.0f, 45.0f, 100.0f, 100.0f, 0.0f, 0.0f, 47.0f, 100.0f, 100.0f, 0.0f, 0.0f, 48.0f, 100.0f, 100.0f, 0.0f, 0.0f, 100.0f, 100.0f, 100.0f, 0.0f, 0.0f, 0.0f, 100.0f, 100.0f, 0.0f, 0.0f, 45.0f, 100.0f, 100.0f, 0.0f, 0.0f, 47.0f, 100.0f, 100.0f, 0.0f, 0.0f, 48.0f, 100.0f, 100.0f, 0.0f, 0.0f, 100.0f, 100.0f, 100.0f, 0.0f, 0.0f, 0.0f, 100.0f, 100.0f, 0.0f, 0.0f, 45.0f, 100.0f, 100.0f, 0.0f, 0.0f, 47.0f, 100.0f, 100.0f, 0.0f, 0.0f, 48.0f, 100.0f, 100.0f, 0.0f, 0.0f, 100.0f, 100.0f, 100.0f, 0.0f, 0.0f, 0.0f, 0.0f, 54.0f, 0.0f, 0.0f, 0.0f, 48.0f, 55.0f, 0.0f, 0.0f, 0.0f, 50.0f, 56.0f, 0.0f, 0.0f, 47.0f, 100.0f, 100.0f, 0.0f, 0.0f, 58.0f, 100.0f, 100.0f, 0.0f, 0.0f, 0.0f, 49.0f, 49.0f, 0.0f, 0.0f, 0.0f, 53.0f, 53.0f, 0.0f, 0.0f, 0.0f, 100.0f, 100.0f, 0.0f, 0.0f, 43.0f, 100.0f, 100.0f, 0.0f, 0.0f, 45.0f, 100.0f, 100.0f };
}
