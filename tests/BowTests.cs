using Xunit;

public class BowTests
{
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
            Assert.InRange(velocity, 1f, 173.658f * 0.3048f);
        }
    }
}
