/*
 * Applies a settings form to the shared simulation settings. ApplySettings reads five numeric
 * fields into FieldSettings and one into the scheduled trial count. Boxes that are empty or
 * unparsable are skipped. If at least one value parsed, it calls SimulationSettings.Reset once and
 * clears the flag.
 */
using UnityEngine;
using TMPro;

public class SettingsUI : MonoBehaviour
{
    public TMP_InputField xInput, yInput, paddingInput, scrumInput, horseSpeedInput, iterationsInput;
    /// <summary>
    /// Set by ValidateInt and ValidateFloat on any successful parse, even if the value didn't
    /// change.
    /// </summary>
    bool updated; // check if any values were updated  

    public void ApplySettings() {
        SimulationSettings settings = SimulationSettings.Instance;
        FieldSettings fSettings = settings.fieldSettings;
        int val;
        if (ValidateInt(xInput, out val)) {
            fSettings.knightFormationWidth = val;
        } 
        if (ValidateInt(yInput, out val)) {
            fSettings.knightFormationDepth = val;
        }
        if (ValidateInt(paddingInput, out val)) {
            fSettings.padding = val;
        } 
        if (ValidateInt(scrumInput, out val)) {
            // Writes the scrum distance in tiles directly, unlike MainMenu, which sets it in
            // meters through SetScrumDistance.
            fSettings.scrumDistanceTiles = val;
        }

        float val_f;
        if (ValidateFloat(horseSpeedInput, out val_f)) {
            fSettings.horseSpeed = val_f;
        }

        if (ValidateInt(iterationsInput, out val)) {
            // Not zeroed by the Reset below, because Reset only clears trialsCompleted and the
            // save folder.
            settings.trialsScheduled = val;
        }

        if (updated) {
            SimulationSettings.Instance.Reset();
            updated = false;
        }
    }

    private void Awake() {
        xInput.placeholder.GetComponent<TMP_Text>().text = "test";
    }

    bool ValidateInt(TMP_InputField field, out int value) {
        string text = field.text;
        if (string.IsNullOrEmpty(text)) {
            // -1 is only a placeholder; every caller checks the return value before using it.
            value = -1;
            return false;
        }
        if (!int.TryParse(text, out value)) {
            return false;
        }
        updated = true;
        return true;
    }

    bool ValidateFloat(TMP_InputField field, out float value) {
        string text = field.text;
        if (string.IsNullOrEmpty(text)) {
            value = -1;
            return false;
        }
        if (!float.TryParse(text, out value)) {
            return false;
        }
        updated = true;
        return true;
    }
}
