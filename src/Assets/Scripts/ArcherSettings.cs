using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings bundle for archer variables
/// </summary>
[System.Serializable]
public class ArcherSettings
{
    //positional settings
    [Range(0f, 1f)]
    public float xPosition = 0.5f;
    public float yPosition = 5f;
    public float angle;
    public int rows = 3;
    public int archersPerRow = 10;
    public float xOffset = 1f;
    public float yOffset = 1f;
    //firing error settings
    public float baseError = 0.3f;
    public float xErrorMod = 1f;
    public float yErrorMod = 1f;
    public float maxRange = 300f;
    public AimPenalty distancePenaltyX = new AimPenalty(300f, 1f, 0f, 0f, 0f);
    public AimPenalty distancePenaltyY = new AimPenalty(300f, 1f, 0f, 0f, 0f);
    public AimPenalty arcPenaltyX = new AimPenalty(30f, 1f, 0f, 0f, 0f);
    public AimPenalty arcPenaltyY = new AimPenalty(30f, 1f, 0f, 0f, 0f);
    //bow settings
    public int projectileMassIndex = 3;
    /// <summary>
    /// Copy passes this list by reference, so a copy and its source share the same list instance.
    /// The penalties, by contrast, are copied.
    /// </summary>
    public List<int> drawWeightIndex = new List<int> { 4 };
    //firng speed settings
    public float firingSpeedAvg = 6f;
    public float firingSpeedVariance;
    public int maxArrows = 72;
    //target selector settings
    [Header("Target selection modifiers")]
    public float distanceMod;
    public float forwardMod;
    public float flankingMod;
    public float clusterMod;

    public ArcherSettings Copy() {
        return new ArcherSettings() {
            xPosition = this.xPosition,
            yPosition = this.yPosition,
            angle = this.angle,
            rows = this.rows,
            archersPerRow = this.archersPerRow,
            xOffset = this.xOffset,
            yOffset = this.yOffset,
            baseError = this.baseError,
            xErrorMod = this.xErrorMod,
            yErrorMod = this.yErrorMod,
            maxRange = this.maxRange,
            distancePenaltyX = this.distancePenaltyX.Copy(),
            distancePenaltyY = this.distancePenaltyY.Copy(),
            arcPenaltyX = this.arcPenaltyX.Copy(),
            arcPenaltyY = this.arcPenaltyY.Copy(),
            projectileMassIndex = this.projectileMassIndex,
            drawWeightIndex = this.drawWeightIndex,
            firingSpeedAvg = this.firingSpeedAvg,
            firingSpeedVariance = this.firingSpeedVariance,
            maxArrows = this.maxArrows,
            distanceMod = this.distanceMod,
            forwardMod = this.forwardMod,
            flankingMod = this.flankingMod,
            clusterMod = this.clusterMod
        };
    }

    /// <summary>
    /// Pick a bow from options in the settings
    /// </summary>
    /// <returns>A randomly selected bow from what's available</returns>
    public Bow PickBow()
    {
        // The list must hold at least one entry, because the picked position is used to index it.
        int weightIndex = drawWeightIndex[Randomizer.Range(0, drawWeightIndex.Count)];
        return BowManager.Instance.getBow(projectileMassIndex, weightIndex);
    }

    public float PickFiringSpeed() {
        //length of time between firing
        float variance = 1f;
        if (firingSpeedVariance != 0f) {
            // With firingSpeedVariance 0.1, the multiplier falls between 0.9 and 1.1. With an
            // average of 6, that gives 5.4 to 6.6 time units between shots.
            variance = 1f + Randomizer.Range(-firingSpeedVariance, firingSpeedVariance);
        }
        return firingSpeedAvg * variance;
    }

    /// <summary>
    /// Calculate vector toward target with obstacle and distance penalties
    /// </summary>
    /// <param name="distance">Distance to target</param>
    /// <param name="angle">Launch angle</param>
    /// <param name="errorVector"></param>
    /// <returns>Inaccurate vector toward the archer's target</returns>
    public Vector2 ApplyPenalties(float distance, float angle, Vector2 errorVector)
    {
        // Index 0 is a scale factor and index 1 an additive offset. CalculatePenalty updates these
        // arrays in place, distance first and then arc.
        float[] modX = { baseError * xErrorMod, 0f };
        float[] modY = { baseError * yErrorMod, 0f };
        distancePenaltyX.CalculatePenalty(distance, modX);
        arcPenaltyX.CalculatePenalty(angle, modX);
        distancePenaltyY.CalculatePenalty(distance, modY);
        arcPenaltyY.CalculatePenalty(angle, modY);
        // The offset is added before scaling. With no penalty changes, baseError 0.3 and xErrorMod
        // 1, a unit-circle x of 0.5 becomes 0.15 degrees.
        errorVector.x = (errorVector.x + modX[1]) * modX[0];
        errorVector.y = (errorVector.y + modY[1]) * modY[0];
        return errorVector;
    }

    /// <summary>
    /// Get values representing the archer's location in the simulation
    /// </summary>
    /// <returns>Position and angle</returns>
    public (float, float, float) GetFormationPosition() {
        return (xPosition, yPosition, angle);
    }
}
