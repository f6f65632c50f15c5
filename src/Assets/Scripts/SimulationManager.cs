/*
 * Runs the simulation one timed step at a time and reports each finished trial. Awake caches the
 * shared SimulationSettings singleton and additively loads the shooting range scene. Start then
 * registers this object's CellValues, display limits, hit target and a new Field with that
 * singleton. Each Update first syncs the field size with the settings. While the run is active and
 * unfinished, it advances the field every updateInterval seconds. On completion it saves the
 * result and restarts until the scheduled trials are done. The static OnReset event drops
 * everything back to an idle, unfinished state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(CellValues))]
public class SimulationManager : MonoBehaviour {
    /// <summary>
    /// Created in Start and shared through SimulationSettings.SetField, so other scripts reach the
    /// same instance.
    /// </summary>
    Field field;
    public RawImage display;
    public Field3D field3D;
    public Transform hitConfirmationTarget;
    /// <summary>
    /// Seconds between simulation steps; a step happens at most once per frame, however long that
    /// frame was.
    /// </summary>
    public float updateInterval = 0.2f;
    public GameObject archerFormation;
    SimulationSettings settings;

    float timer = 0; // time, in seconds
    bool complete; // have we finished iterating the field?
    /// <summary>
    /// False means paused: Update still syncs dimensions but runs no steps.
    /// </summary>
    bool active;

    public int displayHeight = 100, displayWidth = 300;
    public GameObject DefaultUI;

    /// <summary>
    /// Last field size seen from the settings; both start at 0.
    /// </summary>
    int checkWidth, checkLength;

    private void Awake() {
        settings = SimulationSettings.Instance;
        // load the shooting range scene
        SceneManager.LoadScene("ShootingRange", LoadSceneMode.Additive);
    }

    void Start() {
        settings.displayValues = GetComponent<CellValues>();
        settings.SetDisplayConstraints(displayWidth, displayHeight);
        settings.hitConfirmationTarget = hitConfirmationTarget;

        field = new Field(field3D);
        settings.SetField(field);

        SetupSimulationDisplay();

        timer = updateInterval;
        complete = false;
        active = false;

        // Unsubscribed again in OnDestroy so the static event holds no reference to a destroyed
        // manager.
        SimulationSettings.OnReset += SetupNewSimulation;
        DefaultUI.SetActive(true);
    }

    private void OnDestroy() {
        SimulationSettings.OnReset -= SetupNewSimulation;
    }

    void Update() {
        UpdateFieldDimensions();

        // Once complete stays true, later frames return here, so SaveResult and the logs run once
        // per finished trial.
        if (complete || !active) { // don't bother if the field's complete or we're not actively trying
            return;
        }

        timer -= Time.deltaTime;

        // Adding the interval back keeps the overshoot: interval 0.2, timer 0.05, deltaTime 0.1
        // gives -0.05, then 0.15 until the next step.
        if (timer < 0) {
            timer += updateInterval;
            // Each step has the archers fire first, then the knights move, then completion is
            // checked against the new state.
            field.TestBarrage();
            field.MoveKnights();
            complete = field.checkComplete();
        }

        if (complete) {
            SaveResult();
            Debug.Log("It's over!");
            Debug.Log(String.Format("Alive: {0}", field.alive));
            Debug.Log(String.Format("Arrows Fired: {0}", field.GetArrowsFired()));
            // If trials remain, the next run starts at once; otherwise complete stays true and the
            // loop goes idle.
            if (! settings.DoneScheduledTrials()) {
                RestartSimulation();
            }
        }
    }

    /// <summary>
    /// Handler for SimulationSettings.OnReset; unlike RestartSimulation, it leaves the run paused.
    /// </summary>
    public void SetupNewSimulation() {
        timer = updateInterval;
        complete = false;
        active = false;
        field.Reset();
    }

    void SetupSimulationDisplay() {
        display.texture = field.displayImage;
        display.rectTransform.sizeDelta = SimulationSettings.Instance.GetDisplayDimensions(field.width, field.length);
    }

    /// <summary>
    /// A finished run can't resume, so starting it again begins a fresh trial.
    /// </summary>
    public void BeginSimulation() {
        if (!complete) {
            active = true;
        } else {
            RestartSimulation();
        }
    }

    public void StopSimulation() {
        active = false;
    }

    public void RestartSimulation() {
        complete = false;
        active = true;
        field.Reset();
        timer = updateInterval;
    }

    public void SaveResult() {
        Result.Save(field);
    }

    public Formation CreateArcherFormation() {
        GameObject form = Instantiate(archerFormation, field3D.transform);
        // Centres the formation across the field width and places it 5 units past the far end; for
        // example, scale.x 2 and width 10 give an x offset of 10.
        form.transform.position = field3D.transform.position + new Vector3(field3D.scale.x * field.width / 2, 0, field3D.scale.y * field.length + 5);
        // Faces Vector3.back, so the archers look back down the field toward its origin.
        form.transform.rotation = Quaternion.LookRotation(Vector3.back);
        form.name = "Archer Formation";
        return form.GetComponent<Formation>();
    }

    /// <summary>
    /// Reports true only on the frame a change is seen. Because the stored size starts at 0x0, the
    /// first Update usually counts as a change and resizes the field.
    /// </summary>
    bool CheckFieldDimensionChanges() {
        (int width, int length) = settings.fieldSettings.GetFieldDimensions();

        if (width != checkWidth || length != checkLength) {
            checkWidth = width;
            checkLength = length;
            return true;
        }
        return false;
    }

    void UpdateFieldDimensions() {
        if (CheckFieldDimensionChanges()) {
            field.UpdateFieldDimensions();
        }
    }
}
