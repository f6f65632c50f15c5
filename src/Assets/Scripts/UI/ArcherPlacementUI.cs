/*
 * Menu that edits the archer formation's placement settings and drives a spawner preview while it
 * is open. OnEnable starts the preview and fetches the settings object that every handler below
 * writes into, so the handlers only work after the menu has been enabled. Slider handlers map a
 * 0–1 value onto a setting, text handlers parse a typed number, and size or spacing changes ask
 * the spawner to recompute the formation. PlaceFormation confirms the preview, and disabling the
 * menu hides it.
 */
using UnityEngine;

public class ArcherPlacementUI : MonoBehaviour
{
    public GameObject previousMenu;
    public FormationSpawner archerSpawner;
    ArcherSettings settings;

    public XYScroller offsetScroller;

    private void OnEnable()
    {
        this.archerSpawner.SetupPreview();
        settings = SimulationSettings.Instance.archerFormationSettings;
    }

    private void OnDisable()
    {
        // The Unity object check also skips the call when the spawner has already been destroyed,
        // as can happen during scene teardown.
        if(this.archerSpawner)
        {
            this.archerSpawner.HidePreview();
        }
    }

    public void OnBackButtonPressed()
    {
        previousMenu.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }

    public void X_UpdateIndicatorPosition(float value)
    {
        settings.xPosition = value; // 0 - 1
    }

    public void X_ValidateIndicatorPosition(string value)
    {
        float x;
        if(float.TryParse(value, out x))
        {
            // Out-of-range or unparseable input is ignored, so the previous position is kept.
            if(0 <= x && x <= 1)
            {
                settings.xPosition = x; // 0 - 1
            }
        }
    }

    public void Y_UpdateIndicatorPosition(float value)
    {
        // Maps slider 0 to 5 and slider 1 to -100; for example, 0.5 gives 5 - 52.5 = -47.5.
        settings.yPosition = 5 - value*105; // 5 - 105
    }

    public void Y_ValidateIndicatorPosition(string value)
    {
        float y;
        if(float.TryParse(value, out y))
        {
            // Typed values are negated, so entering 20 stores -20.
            settings.yPosition = -y;
        }
    }

    public void Angle_UpdateIndicatorPosition(float value)
    {
        // Maps the slider linearly onto -90 to 90 degrees, so 0.5 gives 0.
        settings.angle = -90 + value*180;
    }

    public void Angle_ValidateIndicatorPosition(string value)
    {
        float angle;
        if(float.TryParse(value, out angle))
        {
            settings.angle = angle;
        }
    }

    public void OnMirrorToggle(bool value)
    {
        archerSpawner.ToggleMirror(value);
    }

    public void XOffset_Update(string value)
    {
        float inner;
        if(float.TryParse(value, out inner))
        {
            settings.xOffset = inner;
            archerSpawner.UpdateFormationDimensions();
        }
    }

    public void XOffset_Update(float value)
    {
        settings.xOffset = offsetScroller.ConvertX(value);
        archerSpawner.UpdateFormationDimensions();
    }

    public void YOffset_Update(string value)
    {
        float inner;
        if(float.TryParse(value, out inner))
        {
            settings.yOffset = inner;
            archerSpawner.UpdateFormationDimensions();
        }
    }

    public void YOffset_Update(float value)
    {
        settings.yOffset = offsetScroller.ConvertY(value);
        archerSpawner.UpdateFormationDimensions();
    }

    public void UpdateFormationColumns(string value)
    {
        int cols;
        if(int.TryParse(value, out cols))
        {
            // Zero or negative counts are rejected, so the spawner is only asked to rebuild for a
            // real size.
            if(cols > 0)
            {
                settings.archersPerRow = cols;
                archerSpawner.UpdateFormationDimensions();
            }
        }
    }

    public void UpdateFormationRows(string value)
    {
        int rows;
        if(int.TryParse(value, out rows))
        {
            if(rows > 0)
            {
                settings.rows = rows;
                archerSpawner.UpdateFormationDimensions();
            }
        }
    }

    public void PlaceFormation()
    {
        archerSpawner.ApprovePreview();
    }

}
