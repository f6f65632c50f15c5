using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attack the knights
/// </summary>
[RequireComponent(typeof(ArrowRenderer))]
public class Archer : MonoBehaviour
{
    public ArcherSettings settings;
    public Transform hitConfirmationTarget;
    public Material previewMaterial;
    public Material solidMaterial;
    public MeshRenderer indicator;
    [SerializeField]
    private int drawWeight;
    [SerializeField]
    private int arrowWeight;
    private Bow bow;
    private float firingSpeed;
    public int arrowsFired;
    /// <summary>
    /// With cooldown exactly zero it is neither counted down nor ready, so Volley does nothing.
    /// </summary>
    private float cooldown; //negative for ready, positive for on cooldown
    private float initialCooldown;
    private float timestep;
    private ArrowRenderer arrowRenderer;

    private void Start() {
        arrowRenderer = GetComponent<ArrowRenderer>();
        indicator.material = previewMaterial;
    }

    public void ApplySettings(ArcherSettings settings) {
        this.settings = settings;
        bow = settings.PickBow();
        drawWeight = bow.drawWeight;
        arrowWeight = bow.arrowWeight;
        firingSpeed = settings.PickFiringSpeed();
        timestep = SimulationSettings.Instance.GetTimestep();
        arrowsFired = 0;
        // Staggers the first shot by a random share of one firing interval so archers do not all
        // release on the same step. ClearSimulationData reuses this value, so every rerun repeats
        // the same stagger.
        initialCooldown = Randomizer.Percent() * firingSpeed;
        cooldown = initialCooldown;
        hitConfirmationTarget = SimulationSettings.Instance.hitConfirmationTarget;
        indicator.material = solidMaterial; //switch from preview to battle mode
        GetComponent<ArrowRenderer>().Activate();
    }

    public void ClearSimulationData() {
        arrowsFired = 0;
        cooldown = initialCooldown;
        arrowRenderer.ResetLines();
    }

    public void Volley(List<Knight> targets) {
        if (cooldown > 0) {
            // The countdown and the readiness check happen in the same call, so a shot can go off
            // on the step that takes the cooldown below zero.
            cooldown -= timestep;
        }
        if (cooldown < 0 && arrowsFired < settings.maxArrows && targets.Count > 0 && TargetSelector.TrySelect(transform, targets, out Knight target)) {
            (Vector3 aim, float angle) = CalculateShot(target.GetTargetTransform().position);
            Shoot(aim, angle);
            // Adding the interval instead of assigning it carries the overshoot forward. With
            // timestep 0.5, cooldown 0.2 and firingSpeed 6, the cooldown goes 0.2 → -0.3 → 5.7,
            // which keeps the average rate at one shot per interval.
            cooldown += firingSpeed;
        }
    }

    /// <summary>
    /// Generate a vector within the error circle of the archer
    /// </summary>
    /// <param name="distance">Distance to the target</param>
    /// <param name="angle">Angle to the target representing quality of turn</param>
    /// <returns></returns>
    private Vector3 GenerateError(float distance, float angle)
    {
        float distribution = Randomizer.Percent(); //passed potentially through a different function to skew distribution towards center
        // Rotates a unit up vector by a random angle in the XY plane and scales it by
        // distribution, so the error is a point inside the unit circle. x becomes horizontal
        // spread and y becomes launch-angle spread, both before penalties.
        Vector3 error = Quaternion.AngleAxis(Randomizer.Range(0f, 360f), Vector3.forward) * (Vector3.up * distribution);
        error = settings.ApplyPenalties(distance, angle, error);
        return error;
    }

    private Vector3 GetMaxError(float distance, float angle, float rotation) {
        // Same as GenerateError but always at full length, so the result lies on the rim of the
        // error circle at the given rotation.
        Vector3 error = Quaternion.AngleAxis(rotation, Vector3.forward) * Vector3.up;
        error = settings.ApplyPenalties(distance, angle, error);
        return error;
    }

    public (Vector3, float) CalculateShot(Vector3 targetPosition) {
        Debug.DrawLine(transform.position, targetPosition, Color.blue, 0.5f);
        Vector3 sightVector = (targetPosition - transform.position);
        float distance = sightVector.magnitude;
        float aimAngle = bow.getAngleFromDistance(distance); //bigger angle for further target
        Vector3 error = GenerateError(distance, aimAngle);
        // error.y changes the launch angle and error.x turns the shot sideways, both in degrees.
        aimAngle += error.y;
        sightVector = RotateHorizontal(sightVector, error.x).normalized;
        return (sightVector, aimAngle);
    }

    public (Vector3, Vector3) CalculateMaxErrorLine(Vector3 targetPosition, float errorRotation)
    {
        Debug.DrawLine(transform.position, targetPosition, Color.blue, 0.5f);
        Vector3 sightVector = (targetPosition - transform.position);
        float distance = sightVector.magnitude;
        float aimAngle = bow.getAngleFromDistance(distance); //bigger angle for further target
        Vector3 error = GetMaxError(distance, aimAngle, errorRotation);
        aimAngle += error.y;
        sightVector = RotateHorizontal(sightVector, error.x).normalized;

        (Vector3 impactPosition, Vector3 impactVector, float launchVelocity) = GetImpactValues(sightVector, aimAngle);
        // Same segment Shoot casts: it starts 30 units back along the impact direction and ends 10
        // units past the impact point.
        Vector3 rayOrigin = impactPosition - impactVector * 30;
        Vector3 rayEnd = rayOrigin + impactVector * 40;

        return (rayOrigin, rayEnd);
    }

    /// <summary>
    /// Calculate arrow physics for shot and check with physics
    /// </summary>
    /// <param name="aimVector">Initial sight vector</param>
    /// <param name="aimAngle">Launch angle</param>
    public void Shoot(Vector3 aimVector, float aimAngle) {
        // Counts every release, hit or miss, against settings.maxArrows.
        arrowsFired += 1;
        (Vector3 impactPosition, Vector3 impactVector, float launchVelocity) = GetImpactValues(aimVector, aimAngle);

        RaycastHit hit;
        Vector3 rayOrigin = impactPosition - impactVector * 30;
        // Layer 3 is excluded from this ray and is the only layer the confirmation ray uses. The
        // CoarseCollider is looked up on the parent of the struck transform.
        if (Physics.Raycast(rayOrigin, impactVector, out hit, 60f, ~(1 << 3))
            && hit.transform.parent.TryGetComponent<CoarseCollider>(out CoarseCollider coarseCollider))
        {
            DrawShot(rayOrigin, hit.point, true);
            ConfirmHit(hit, rayOrigin, impactVector, coarseCollider, launchVelocity, aimVector);
        } else {
            DrawShot(rayOrigin, rayOrigin + impactVector * 60, false);
        }
    }

    /// <summary>
    /// Confirm that the arrow impacted the knight
    /// </summary>
    /// <param name="hit">The initial raycast confirming a collider was struck</param>
    /// <param name="rayOrigin">The origin of the initial shot</param>
    /// <param name="impactVector">The direction the arrow is supposed to be coming from</param>
    ///
    private void ConfirmHit(RaycastHit hit, Vector3 rayOrigin, Vector3 impactVector, CoarseCollider coarseCollider,
        float velocity, Vector3 aimVector) {
        // Replays the shot's offset from the struck tile against hitConfirmationTarget, so the
        // second ray meets that model from the same relative position and direction.
        Vector3 travelledDistance = hit.transform.position - rayOrigin;
        Vector3 origin = hitConfirmationTarget.transform.position - travelledDistance;
        if (Physics.Raycast(origin, impactVector, out hit, 60f, 1 << 3)
            && hit.transform.TryGetComponent<ArmourPiece>(out ArmourPiece armourPiece))
        {
            // 0 degrees means the arrow meets the surface head-on, because the normal is reversed
            // to point into the surface.
            float angle = Vector3.Angle(impactVector, hit.normal * -1);
            coarseCollider.tile.ShootKnight(armourPiece, velocity, angle, aimVector);
            DrawConfirmation(origin, hit.point, true);
        }
        else
        {
            DrawConfirmation(origin, origin + impactVector * 30, false);
        }
    }

    private void DrawShot(Vector3 start, Vector3 end, bool hit) {
        Debug.DrawLine(start, end, Color.red, 1f);
        if (arrowRenderer != null) {
            Color rendererColour = hit ? Color.red : Color.green;
            arrowRenderer.DrawShot(start, end, rendererColour);
            if (!hit) {
                // A miss hides the confirmation line left over from an earlier hit.
                arrowRenderer.HideConfirmation();
            }
        }
    }

    private void DrawConfirmation(Vector3 start, Vector3 end, bool hit) {
        Debug.DrawLine(start, end, Color.red, 1f);
        if (arrowRenderer != null) {
            Color rendererColour = hit ? Color.red : Color.green;
            arrowRenderer.DrawConfirmation(start, end, rendererColour);
        }
    }

    /// <summary>
    /// Calculate where and at what angle the arrow will impact if released
    /// from the archer's position along the given vector.
    /// Also calculate launch velocity in the process
    /// </summary>
    /// <param name="aimVector">Horizontal direction of the shot</param>
    /// <param name="launchAngle">Angle above horizontal to launch</param>
    /// <returns>Impact position, impact direction and launch velocity</returns>
    private (Vector3, Vector3, float) GetImpactValues(Vector3 aimVector, float launchAngle) {
        (float targetDistance, float impactAngle, float launchVelocity) = bow.getImpactValuesFromAngle(launchAngle);
        Vector3 impactPosition = (transform.position + (aimVector.normalized * targetDistance));
        // Tilts the horizontal aim downward by impactAngle degrees. A maxMagnitudeDelta of 0 keeps
        // the length, and the result is normalised anyway.
        Vector3 impactVector = Vector3.RotateTowards(aimVector, Vector3.down, impactAngle * Mathf.Deg2Rad, 0.0f).normalized;
        return (impactPosition, impactVector, launchVelocity);
    }

    /// <summary>
    /// Horizontal rotation utility
    /// </summary>
    /// <param name="aimVector"></param>
    /// <param name="degrees">How far to rotate rightward</param>
    /// <returns>A rotated sight vector</returns>
    private Vector3 RotateHorizontal(Vector3 aimVector, float degrees)
    {
        return Quaternion.AngleAxis(degrees, transform.up) * aimVector;
    }
}
