/*
 * Checks the ballistics of one bow from BowManager. The angle found for a distance lands the arrow
 * within half a metre of it. A target out of range gets the angle of the longest shot. Pairs the
 * manager refuses throw. The constructor clears EngineLoop, so each test starts from fresh static
 * state.
 */
using System;
using UnityEngine;
using Xunit;

public class BowTests
{
    public BowTests() => EngineLoop.Clear();

    // 140 lb bow, 100 g arrows: the served pair the settings start with
    static Bow Bow() => BowManager.Instance.getBow(3, 4);

    [Fact]
    public void AngleForADistanceLandsTheArrowThere()
    {
        Bow bow = Bow();
        foreach (float distance in new[] { 20f, 60f, 150f })
        {
            float angle = bow.getAngleFromDistance(distance);
            var (landed, impactAngle, velocity) = bow.getImpactValuesFromAngle(angle);
            Assert.InRange(landed, distance - 0.5f, distance + 0.5f);
            Assert.InRange(impactAngle, angle, 90f); // drag: it comes down steeper than it left
            // The impact speed stays between 1 and 173.658 × 0.3048, about 52.93 m/s.
            Assert.InRange(velocity, 1f, 173.658f * 0.3048f);
        }
    }

    [Fact]
    public void TargetsBeyondTheRangeGetTheAngleOfTheLongestShot()
    {
        Bow bow = Bow();
        float longest = bow.getAngleFromDistance(10000f);
        float range = bow.getImpactValuesFromAngle(longest).distance;
        Assert.InRange(longest, 30f, 45f);
        Assert.Equal(longest, bow.getAngleFromDistance(range + 50f));
        // Five degrees to either side falls short, so the returned angle is the peak of the range.
        Assert.True(bow.getImpactValuesFromAngle(longest - 5f).distance < range);
        Assert.True(bow.getImpactValuesFromAngle(longest + 5f).distance < range);
    }

    [Fact]
    public void BowManagerServesTheTablesPairsAndRefusesTheImpossibleOnes()
    {
        Bow bow = BowManager.Instance.getBow(0, 1);
        Assert.Equal((110, 65), (bow.drawWeight, bow.arrowWeight));
        Assert.Equal(-1f, BowManager.GetLaunchVelocity(0, 2));
        Assert.Throws<IndexOutOfRangeException>(() => BowManager.Instance.getBow(0, 2));
        Assert.Throws<IndexOutOfRangeException>(() => BowManager.Instance.getBow(5, 2));
    }
}
