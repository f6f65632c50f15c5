/*
 * Places an archer formation preview, plus an optional mirrored copy, along the field's scrum
 * line, taking position and angle from the shared archerFormationSettings. Each frame Update
 * compares the settings with the last values applied (checkX, checkY, checkAngle) and reapplies
 * only on a change, so code that edits the settings directly still moves the previews. The field's
 * onFieldUpdate event also triggers a reposition. ApprovePreview adds the resulting formations to
 * the field's archerFormations list.
 */
using UnityEngine;

[RequireComponent(typeof(Field3D))]
public class FormationSpawner : MonoBehaviour
{
    public Transform spawnTransform;
    private Transform mirrorTransform;
    public Formation formationTemplate;
    private Formation mirrorTemplate;

    private Field3D field;

    private float checkX, checkY, checkAngle;

    public bool mirror;

    private void Awake()
    {
        field = GetComponent<Field3D>();

        // The mirror is a clone of the template, parented under this spawner.
        mirrorTemplate = Instantiate(formationTemplate, this.transform);
        mirrorTransform = mirrorTemplate.transform;

        field.onFieldUpdate += UpdatePosition; // after the mirror's own handler, added as it wakes, so that it stays flipped
    }

    // Update is called once per frame
    private void Update()
    {
        CheckPositionUpdates();
        CheckAngleUpdates();
    }

    public void SetupPreview()
    {
        formationTemplate.settings = SimulationSettings.Instance.archerFormationSettings;
        mirrorTemplate.settings = SimulationSettings.Instance.archerFormationSettings;
        formationTemplate.Preview();
    }

    public void HidePreview()
    {
        formationTemplate.HidePreview();

        if (mirror) {
            mirrorTemplate.HidePreview();
        }
    }

    public void UpdatePosition()
    {
        (Vector3 topOfKey, Vector3 bottomOfKey) = field.GetScrumLine();
        float xPos = SimulationSettings.Instance.archerFormationSettings.xPosition;
        float yPos = SimulationSettings.Instance.archerFormationSettings.yPosition;

        checkX = xPos;
        checkY = yPos;

        // xPos is a fraction along the scrum line and the mirror runs the line in the opposite
        // direction, so xPos 0.25 puts the main formation a quarter of the way from the top and
        // the mirror a quarter from the bottom; yPos shifts both along world forward.
        spawnTransform.position = Vector3.Lerp(topOfKey, bottomOfKey, xPos) + Vector3.forward * yPos;
        mirrorTransform.position = Vector3.Lerp(bottomOfKey, topOfKey, xPos) + Vector3.forward * yPos;
    }

    public void SetXPosition(float value)
    {
        SimulationSettings.Instance.archerFormationSettings.xPosition = Mathf.Clamp01(value);
        UpdatePosition();
    }

    public void SetYPosition(float value)
    {
        SimulationSettings.Instance.archerFormationSettings.yPosition = value;
        UpdatePosition();
    }

    public void SetAngle(float angle)
    {
        SimulationSettings.Instance.archerFormationSettings.angle = angle;
        UpdateAngle(angle);
    }

    public void UpdateAngle(float angle)
    {
        spawnTransform.rotation = this.transform.rotation;
        // Rotation is first reset to the spawner's own rotation so angles never accumulate; angle
        // 20 then turns the main formation 200 degrees and the mirror 160, mirror images about the
        // spawner's facing.
        spawnTransform.RotateAround(spawnTransform.position, Vector3.up, 180 + angle);
        mirrorTransform.rotation = this.transform.rotation;
        mirrorTransform.RotateAround(mirrorTransform.position, Vector3.up, 180 - angle);

        checkAngle = angle;
    }

    private void CheckPositionUpdates()
    {
        float xPos = SimulationSettings.Instance.archerFormationSettings.xPosition;
        float yPos = SimulationSettings.Instance.archerFormationSettings.yPosition;

        if (checkX == xPos && checkY == yPos) {
            return;
        }

        UpdatePosition();
    }

    private void CheckAngleUpdates()
    {
        float angle = SimulationSettings.Instance.archerFormationSettings.angle;

        // Exact float comparison, so any change at all reapplies the angle.
        if (checkAngle == angle) {
            return;
        }
        
        SetAngle(angle);
    }

    public void ToggleMirror(bool value)
    {
        if (value) {
            mirrorTemplate.Preview();
        } else {
            mirrorTemplate.HidePreview();
        }

        mirror = value;
    }

    public void UpdateFormationDimensions()
    {
        formationTemplate.UpdateFormationDimensions();
        
        if (mirror) {
            mirrorTemplate.UpdateFormationDimensions();
        }
    }

    public void ApprovePreview()
    {
        // The mirror is only approved while the mirror flag is set, which ToggleMirror controls
        // together with the mirror preview's visibility.
        field.archerFormations.Add(formationTemplate.ApprovePreview());

        if (mirror) {
            field.archerFormations.Add(mirrorTemplate.ApproveMirror());
        }
    }

    public void UpdateArcherSettings()
    {
        field.UpdateArcherSettings();
    }
}
