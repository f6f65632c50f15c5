/*
 * Drives the main menu panel by binding its inputs to the shared FieldSettings and switching to
 * the other setup panels. Each time the menu is enabled, it refreshes the input texts from the
 * current settings and calls SimulationSettings.Reset. That reset clears the trial count and save
 * folder and notifies listeners such as the simulation manager. Text handlers parse their input
 * and silently ignore anything unparsable. Slider handlers map a 0 to 1 value onto the tile
 * dimension range. Each navigation method shows its target panel, switches the camera view, clears
 * camSet and hides this menu.
 */
using UnityEngine;
using TMPro;

public class MainMenu : MonoBehaviour
{
    public XYScroller tileDimensions;
    public CameraTrack fieldCam;
    public GameObject knightSettings, archerSettings, archerPlacement, resultsMenu;
    /// <summary>
    /// Cached in Awake from the singleton; all handlers write through this reference.
    /// </summary>
    FieldSettings settings;
    /// <summary>
    /// Lets OnEnable restore the field camera only after another panel has moved it.
    /// </summary>
    public bool camSet = false;
    public TMP_InputField padding, scrumDistance, knightRows, knightCols, repetitions;
    /// <summary>
    /// Kept here so the repetitions box shows the last accepted value when the menu reopens.
    /// </summary>
    int repetitionsInput = 1;


    private void Awake() {
        settings = SimulationSettings.Instance.fieldSettings;
    }

    void OnEnable() {
        if (! camSet) {
            SetCamera();
        }
        padding.text = settings.padding.ToString();
        scrumDistance.text = settings.scrumDistanceMeters.ToString();
        knightRows.text = settings.knightFormationDepth.ToString();
        knightCols.text = settings.knightFormationWidth.ToString();
        repetitions.text = repetitionsInput.ToString();
        tileDimensions.SetValues();
        // Resets on every menu open, so returning here always starts a fresh batch and save
        // folder.
        SimulationSettings.Instance.Reset();
    }

    public void SetCamera() {
        fieldCam.SetCameraFieldRotation();
        camSet = true;
    }

    public bool ValidateInputs() {
        return true;
    }

    /// <summary>
    /// Starts the batch count from zero with the remembered repetition count as the target.
    /// </summary>
    public void Simulate() {
        SimulationSettings.Instance.trialsCompleted = 0;
        SimulationSettings.Instance.trialsScheduled = repetitionsInput;
    }

    public void ActivateKnightSettings() {
        camSet = false;
        knightSettings.SetActive(true);
        this.gameObject.SetActive(false);
    }

    public void ActivateArcherSettings() {
        archerSettings.SetActive(true);
        fieldCam.SetShootingGalleryView();
        camSet = false;
        this.gameObject.SetActive(false);
    }

    public void ActivateArcherPlacement() {
        archerPlacement.SetActive(true);
        fieldCam.SetCameraArcherView();
        camSet = false;
        this.gameObject.SetActive(false);
    }

    public void ActivateResultsMenu() {
        resultsMenu.SetActive(true);
        this.gameObject.SetActive(false);
    }
    
    public void ExitProgram() {
        Application.Quit();
    }

    public void ValidateCellWidth(string input) {
        float size;
        if (float.TryParse(input, out size)) {
            settings.cellWidth = size;
        }
    }

    public void UpdateCellWidth(float value) {
        // Linear interpolation of a 0 to 1 slider value: minX 1, maxX 5 and value 0.25 give a
        // width of 2.
        settings.cellWidth = tileDimensions.minX + value * (tileDimensions.maxX - tileDimensions.minX);
    }

    public void ValidateCellLength(string input) {
        float size;
        if (float.TryParse(input, out size)) {
            settings.UpdateCellLength(size);
        } 
    }

    public void UpdateCellLength(float value) {
        // Same mapping for length, but routed through UpdateCellLength rather than set directly.
        settings.UpdateCellLength(tileDimensions.minY + value * (tileDimensions.maxY - tileDimensions.minY));
    }

    public void ValidateFormationWidth(string input) {
        int width;
        if (int.TryParse(input, out width)) {
            settings.knightFormationWidth = width;
        }
    }

    public void ValidateFormationDepth(string input) {
        int depth;
        if (int.TryParse(input, out depth)) {
            settings.knightFormationDepth = depth;
        }
    }

    public void ValidatePadding(string input) {
        int padding;
        if (int.TryParse(input, out padding)) {
            settings.padding = padding;
        }
    }

    public void ValidateScrum(string input) {
        float distance;
        if (float.TryParse(input, out distance)) {
            // Goes through SetScrumDistance with a distance in meters rather than assigning a
            // field directly.
            settings.SetScrumDistance(distance);
        }
    }

    public void ValidateRepetitions(string input) {
        int reps;
        if (int.TryParse(input, out reps)) {
            // Zero or negative counts are replaced by 1 in both the box and the stored value;
            // non-numeric text changes nothing.
            if (reps <= 0) {
                repetitions.text = "1";
                reps = 1;
            }
            SimulationSettings.Instance.trialsScheduled = reps;
            repetitionsInput = reps;
        }
    }
}
