/*
 * Keeps a set of arrow-mass and draw-weight toggles in step with the archer settings. Toggles are
 * switched on from the stored indices when enabled, and choosing a new mass clears and re-gates
 * the draw weights. ApplyInputs writes the selection back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BowPropertySelector : MonoBehaviour
{
    public List<Toggle> drawWeightToggles, arrowWeightToggles;
    public Button confirmationButton;
    private ArcherSettings settings;
    private int projectileMassIndex;


    public void OnEnable() {
        settings = SimulationSettings.Instance.archerFormationSettings;
        projectileMassIndex = settings.projectileMassIndex;
        // The stored indices must be valid positions in the toggle lists.
        arrowWeightToggles[projectileMassIndex].isOn = true;
        foreach(int index in settings.drawWeightIndex) {
            drawWeightToggles[index].isOn = true;
        }
    }

    public void OnProjectileMassUpdated(int index) {
        projectileMassIndex = index;
        for (int i=0; i<drawWeightToggles.Count; i++) {
            Toggle toggle = drawWeightToggles[i];
            toggle.isOn = false;
            // A result of -1 marks a mass and draw-weight pair that has no launch velocity, so
            // that weight can't be picked.
            if (BowManager.GetLaunchVelocity(index, i) == -1) {
                toggle.interactable = false;
            } else {
                toggle.interactable = true;
            }
        }
    }

    public void OnDrawWeightUpdated()
    {
        if(drawWeightToggles.Any(toggle => toggle.isOn))
        {
            confirmationButton.interactable = true;
        } else
        {
            confirmationButton.interactable = false;
        }
    }

    public void ApplyInputs()
    {
        settings.projectileMassIndex = projectileMassIndex;
        settings.drawWeightIndex.Clear();
        // Indices are added in toggle order; for example, toggles 0 and 2 on gives [0, 2].
        for(int i=0; i<drawWeightToggles.Count; i++)
        {
            if (drawWeightToggles[i].isOn)
            {
                settings.drawWeightIndex.Add(i);
            }
        }
    }
}
