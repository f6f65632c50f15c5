/*
 * Settings screen that copies the archer formation settings into its input widgets when shown and
 * writes the edited values back when Apply is pressed. It also switches between its own settings
 * panel and the placement panel, and can return to the main menu. After both loading and applying
 * it calls ShootingRangeManager.OnSettingsUpdated; on apply, the field is updated with the new
 * archer settings first.
 */
using UnityEngine;
using TMPro;

public class ArcherSettingsUI : MonoBehaviour
{
    ArcherSettings settings;
    public GameObject mainMenu, archerPlacementMenu, archerSettingsMenu;
    public Field3D field;
    public TMP_InputField maxArrows, maxFiringRange, averageFiringSpeed, firingSpeedVariance;
    public BowPropertySelector bowProperties;
    public TMP_InputField baseError, horizontalErrorModifier, verticalErrorModifier;
    public PenaltyBox arcPenaltyBox;
    public PenaltyBox rangePenaltyBox;
    public InputScroller distanceScroller, forwardScroller, flankingScroller, clusterScroller;

    public void OnEnable()
    {
        settings = SimulationSettings.Instance.archerFormationSettings;
        // Each time the screen opens it starts on the settings panel, even if it was closed from
        // the placement panel.
        archerSettingsMenu.SetActive (true);
        archerPlacementMenu.SetActive(false);
        // UI should keep track of ArcherSettings, not the other way around
        maxArrows.text = settings.maxArrows.ToString();
        maxFiringRange.text = settings.maxRange.ToString();
        averageFiringSpeed.text = settings.firingSpeedAvg.ToString();
        firingSpeedVariance.text = settings.firingSpeedVariance.ToString();
         
        arcPenaltyBox.SetTextValues(settings.arcPenaltyX, settings.arcPenaltyY);
        rangePenaltyBox.SetTextValues(settings.distancePenaltyX, settings.distancePenaltyY);

        baseError.text = settings.baseError.ToString();
        horizontalErrorModifier.text = settings.xErrorMod.ToString();
        verticalErrorModifier.text = settings.yErrorMod.ToString();

        // SetValue clamps each modifier to its scroller's range, so a stored value outside that
        // range shows as the nearest limit.
        distanceScroller.SetValue(settings.distanceMod);
        forwardScroller.SetValue(settings.forwardMod);
        flankingScroller.SetValue(settings.flankingMod);
        clusterScroller.SetValue(settings.clusterMod);
        ShootingRangeManager.OnSettingsUpdated();
    }

    public void OnArcherPlacementPressed()
    {
        archerPlacementMenu.SetActive (true);
        archerSettingsMenu.SetActive (false);
    }

    public void ReturnToMainMenu() {
        mainMenu.SetActive(true);
        this.gameObject.SetActive(false);
    }

    public void OnApplyButtonPressed()
    {
        // Each field is parsed on its own: text that fails to parse leaves that setting unchanged
        // while the others still apply.
        float asFloat;
        if(float.TryParse(averageFiringSpeed.text, out asFloat))
        {
            settings.firingSpeedAvg = asFloat;
        }

        if(float.TryParse(firingSpeedVariance.text, out asFloat))
        {
            settings.firingSpeedVariance = asFloat;
        }

        int asInt;
        if(int.TryParse(maxArrows.text, out asInt))
        {
            settings.maxArrows = asInt;
        }
        // Max range is parsed as an integer, so a typed value like 12.5 is rejected and the old
        // range is kept.
        if(int.TryParse(maxFiringRange.text, out asInt))
        {
            settings.maxRange = asInt;
        }

        if(float.TryParse(baseError.text, out asFloat))
        {
            settings.baseError = asFloat;
        }
        if(float.TryParse(horizontalErrorModifier.text, out asFloat))
        {
            settings.xErrorMod = asFloat;
        }
        if(float.TryParse(verticalErrorModifier.text, out asFloat))
        {
            settings.yErrorMod = asFloat;
        }
        
        arcPenaltyBox.ApplyInputValues(settings.arcPenaltyX, settings.arcPenaltyY);
        rangePenaltyBox.ApplyInputValues(settings.distancePenaltyX, settings.distancePenaltyY);
        // The bow selector writes its chosen arrow mass and draw weights straight into the
        // settings.
        bowProperties.ApplyInputs();
        
        // An emptied scroller field yields its minimum value rather than failing.
        settings.distanceMod = distanceScroller.GetValue();
        settings.forwardMod = forwardScroller.GetValue();
        settings.flankingMod = flankingScroller.GetValue();
        settings.clusterMod = clusterScroller.GetValue();

        field.UpdateArcherSettings();
        ShootingRangeManager.OnSettingsUpdated();
    }
}
