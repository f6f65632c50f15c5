/*
 * Builds flight tables for an arrow at each release angle and answers aiming and impact queries by
 * interpolating between them. The constructor fills the tables once by integrating drag and
 * gravity with fourth-order Runge-Kutta steps of dt seconds until the arrow drops below launch
 * height; after that only lookups run. Index i always holds release angle (i+1)/2 degrees, so the
 * 180 entries cover 0.5 to 90 degrees, and both lookups rely on that mapping.
 */
using UnityEngine;

public class Bow
{
    public int drawWeight;
    public int arrowWeight;

    private float g = 9.81f;
    private float launchVelocity = 0f;
    private float projectileMass = 0f;
    /// <summary>
    /// Drag coefficient; the drag force is -k·|v|·v.
    /// </summary>
    private float k = 6.3e-05f;
    private float dt = 0.01f;
    public float[] angles = new float[180];
    public float[] distances = new float[180];
    public float[] impactAngles = new float[180];
    public float[] impactVelocities = new float[180];

    private float maxDistance;
    private float maxDistanceAngle;
    public Bow(int drawWeight, int projectileMassGrams, float launchVelocity)
    {
        this.drawWeight = drawWeight;
        this.arrowWeight = projectileMassGrams;
        this.launchVelocity = launchVelocity;
        // Grams to kilograms, since the drag and gravity terms divide by this mass.
        projectileMass = projectileMassGrams / 1000f; // store as kg

        this.angles = new float[180];
        this.distances = new float[180];

        this.impactAngles = new float[180];
        this.impactVelocities = new float[180];

        // Must run last, because it reads launchVelocity and projectileMass.
        populateTables();

    }

    /// <summary>
    /// Returns the release angle of the arrow in order to reach a target distance, based on the bow tables.
    /// The range exploration range is 0.5-90 degrees at 0.5 degree steps.
    /// </summary>
    /// <param name="distance">Target distance in meters.</param>
    public float getAngleFromDistance(float distance)
    {
        // Beyond the reach of the table, the angle that gives the greatest range is returned.
        if (distance > maxDistance) {
            return maxDistanceAngle;
        }

        // Linear scan from the lowest angle, so on a range reached by two angles the flatter,
        // lower one is found first. For example, with distances[3] = 40 and distances[4] = 50, a
        // target of 45 stops at lower 3 and upper 4, giving t = 0.5 and an angle halfway between
        // 2.0 and 2.5, which is 2.25.
        int lowerIndex = 0;
        int upperIndex = 0;
        do {
            lowerIndex = upperIndex;
            upperIndex++;
        } while (distances[upperIndex] <= distance && upperIndex < 179);

        // A target shorter than distances[0] gives a negative t, which Mathf.Lerp clamps to 0,
        // returning 0.5 degrees.
        float t = (distance - distances[lowerIndex]) / (distances[upperIndex] - distances[lowerIndex]);

        return Mathf.Lerp(angles[lowerIndex], angles[upperIndex], t);
    }

    public (float distance, float angle, float velocity) getImpactValuesFromAngle(float angle)
    {
        if (angle < 0.5f) {
            return (distances[0], impactAngles[0], impactVelocities[0]);
        }

        // Inverts angle = (i+1)/2. For 10.25 degrees, 2a = 20.5, so lower is 19 (10.0 degrees) and
        // upper is 20 (10.5 degrees), with t = 0.5. An angle on an exact half degree gives equal
        // indices, and t = 0 avoids dividing by zero.
        int lowerIndex = Mathf.FloorToInt(angle*2) - 1;
        int upperIndex = Mathf.CeilToInt(angle*2) - 1;

        float t = upperIndex == lowerIndex ? 0f : (angle - angles[lowerIndex]) / (angles[upperIndex] - angles[lowerIndex]);

        float distance = Mathf.Lerp(distances[lowerIndex], distances[upperIndex], t);
        float impactAngle = Mathf.Lerp(impactAngles[lowerIndex], impactAngles[upperIndex], t);
        float impactVelocity = Mathf.Lerp(impactVelocities[lowerIndex], impactVelocities[upperIndex], t);

        return (distance, impactAngle, impactVelocity);
    }

    private (Vector3 velocity, Vector3 accel) calculateAccel(Vector3 position, Vector3 velocity, Vector3 mod)
    {
        // mod shifts the velocity to the Runge-Kutta stage being sampled. The returned velocity is
        // that stage's slope for position.
        Vector3 velMod = velocity + mod;
        Vector3 accel = new Vector3(-k*velMod.magnitude*velMod.x/projectileMass, (-k*velMod.magnitude*velMod.y - projectileMass * g)/projectileMass, 0);

        return (velMod, accel);
    }

    private (Vector3 velocity, Vector3 accel) calculateAccel(Vector3 position, Vector3 velocity)
    {
        return calculateAccel(position, velocity, Vector3.zero);
    }

    /// <summary>
    /// Classical RK4 for the state (position, velocity). The z component is dropped by the Vector2
    /// return type, so flight stays in the x-y plane.
    /// </summary>
    private (Vector2 position, Vector2 velocity) rungeKuttaStep(Vector3 position, Vector3 velocity)
    {
        (Vector3 v1, Vector3 a1) = calculateAccel(position, velocity);
        (Vector3 v2, Vector3 a2) = calculateAccel(position, velocity, a1 * dt * 0.5f);
        (Vector3 v3, Vector3 a3) = calculateAccel(position, velocity, a2 * dt * 0.5f);
        (Vector3 v4, Vector3 a4) = calculateAccel(position, velocity, a3 * dt);

        Vector3 nextPos = position + dt * (v1 + 2f * v2 + 2f * v3 + v4) / 6;
        Vector3 nextVelocity = velocity + dt * (a1 + 2f * a2 + 2f * a3 + a4) / 6;

        return (nextPos, nextVelocity);
    }

    /// <summary>
    ///  Calculates the full trajectory of an projectile through the impact point.
    /// </summary>
    /// <param name="theta">The release angle of the projectile to calculate.</param>
    /// <returns>A tuple containing information about the impact point of the calculated projectile in the format [flight time, impact angle, impact speed, distance]</returns>
    private (float, float, float, float) calculateProjectileImpact(float theta)
    {
        // Rotating +x about the z axis by theta gives the launch direction in the vertical x-y
        // plane.
        Vector3 velocity = Quaternion.AngleAxis(theta, Vector3.forward) * Vector3.right * launchVelocity;
        Vector3 position = Vector3.zero;

        Vector3 prevPos;
        float flightTime = 0f;
        do {
            prevPos = position;
            flightTime+=dt;

            (Vector2 newPos, Vector2 newVel) = rungeKuttaStep(position, velocity);
            position = newPos;
            velocity = newVel;

        } while (position.y >= 0);

        // Last step's displacement, running from above ground to below it.
        Vector3 move = position - prevPos;
        float impactAngle = Vector3.Angle(Vector3.right, move);
        // Displacement over one step divided by dt = 0.01 gives speed, so this factor of 100 only
        // holds while dt stays 0.01.
        float impactSpeed = move.magnitude * 100;
        // Impact x is estimated as the midpoint of the last two positions around the ground
        // crossing.
        float distance = (position.x + prevPos.x)/2;

        return (flightTime, impactAngle, impactSpeed, distance);
    }

    /// <summary>
    /// Explores and initializes the bow range and impact tables.
    /// </summary>
    private void populateTables() {
        float impactAngle;
        float impactVelocity;
        float distance;

        maxDistance = 0;
        maxDistanceAngle = 0;
        for (int i = 0; i < 180; i++) {
            float angle = (i + 1) / 2f; // angles from 0.5 to 90, in 0.5 steps
            (_, impactAngle, impactVelocity, distance) = calculateProjectileImpact(angle);
            angles[i] = angle;
            distances[i] = distance;
            impactAngles[i] = impactAngle;
            impactVelocities[i] = impactVelocity;
            // A strict comparison keeps the lowest angle among equal maximum distances.
            if (distance > maxDistance) {
                maxDistance = distance;
                maxDistanceAngle = angle;
            }
        }
    }
}
