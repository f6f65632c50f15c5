using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

// the material gets the same netlogo colour scheme
// set/update colour from Start()

public class ArmourPiece : MonoBehaviour
{
    public delegate void OnArmorUpdate();
    public event OnArmorUpdate onArmorUpdate;
    public event OnArmorUpdate onHighlight;
    public event OnArmorUpdate onClear;

    public float thickness;
    public bool horse;

    public float infiniteThicknessThreshold = 2f;
    public Color zeroThicknessColor = Color.red;
    public Color maxThicknessColor = Color.green;
    public Color infThicknessColor = Color.blue;

    public TMP_InputField inputField;
    public Material baseMaterial;
    public Material baseMaterialInstance;

    public Material hightlightMaterial;

    private Vector3 zeroThicknessHSV;
    private Vector3 maxThicknessHSV;

    private MeshRenderer knightRenderer;

    public bool isChild;
    public ArmourPiece parent;

    public bool isDemoTarget;

    void Awake()
    {
        knightRenderer = GetComponent<MeshRenderer>();
        zeroThicknessHSV = GenerateHSV(zeroThicknessColor);
        maxThicknessHSV = GenerateHSV(maxThicknessColor);

        ArmourPiece ancestor;
        if (transform.parent.TryGetComponent<ArmourPiece>(out ancestor)) {
            isChild = true;
            parent = ancestor;
            ancestor.onArmorUpdate += OnParentUpdate;
            ancestor.onHighlight += HighlightGroup;
            ancestor.onClear += ClearGroup;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (!isChild) {
            SetMaterial(Instantiate(baseMaterial));

            if (!isDemoTarget) {
                inputField.text = thickness.ToString();
            }
        }

        onArmorUpdate?.Invoke();
        onClear?.Invoke();
    }

    void OnDestroy()
    {
        if (isChild) {
            parent.onArmorUpdate -= OnParentUpdate;
            parent.onHighlight -= HighlightGroup;
            parent.onClear -= ClearGroup;
        }
    }

    public void SetMaterial(Material material)
    {
        baseMaterialInstance = material;
        knightRenderer.material = material;
        UpdateColor();
    }

    /// <summary>
    /// Generates a Hue, Saturation, Value triplet in a Vector3 object from a color.
    /// </summary>
    private Vector3 GenerateHSV(Color color)
    {
        float h, s, v;

        Color.RGBToHSV(color, out h, out s, out v);

        return new Vector3(h, s, v);
    }

    /// <summary>
    /// Converts the thickness of the armour piece to an RGB value that corresponds to the netlogo
    /// colour conventions.
    /// 
    /// At present it is possible for thickness to exceed the threshold value of 2 for regular armour.
    /// These values are treated as having infinite thickness, and the colour will default to blue.
    /// </summary>
    private Color GetThicknessColor()
    {
        if (thickness > infiniteThicknessThreshold) {
            return infThicknessColor;
        }

        Vector3 hsv = Vector3.Lerp(zeroThicknessHSV, maxThicknessHSV, thickness/infiniteThicknessThreshold);

        return Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
    }

    public void SetArmourThickness(float value)
    {
        thickness = value;
        UpdateColor();
        ClearHighlight();

        onArmorUpdate?.Invoke();
    }

    public void OnParentUpdate()
    {
        this.SetArmourThickness(parent.thickness);
    }

    public void UpdateColor()
    {
        if (!isChild) {
            baseMaterialInstance.color = GetThicknessColor();
        }
    }

    public void SetArmourThickness(string value)
    {
        if (float.TryParse(value, out float parsedValue)) {
            SetArmourThickness(parsedValue);
        }
    }

    public void Highlight()
    {
        if (isChild) {
            parent.Highlight();
            return;
        }
        
        HighlightGroup();
        inputField.Select();
        inputField.ActivateInputField();

    }

    public void HighlightGroup()
    {
        knightRenderer.material = hightlightMaterial;
        onHighlight?.Invoke();
    }

    public void ClearHighlight()
    {
        if (isChild) {
            parent.ClearHighlight();
            return;
        }

        ClearGroup();
    }

    public void ClearGroup()
    {
        if (!isChild) {
            knightRenderer.material = baseMaterialInstance;
        } else {
            knightRenderer.material = parent.baseMaterialInstance;
        }

        onClear?.Invoke();
    }
}
