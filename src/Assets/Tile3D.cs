using UnityEngine;

public class Tile3D : MonoBehaviour
{
    public GameObject tileBase;
    public GameObject tileInset;
    public GameObject knightContainer;

    private MeshRenderer outlineRenderer;
    private MeshRenderer insetRenderer;
    private Collider tileCollider;

    public (int, int) coords;
    public Cell parentCell;

    public delegate void ColorChange(Color color);
    public ColorChange OnColorChange;

    void Start()
    {
        insetRenderer.material = Object.Instantiate(insetRenderer.material);
    }

    /*
     * Gets references to the individual meshes and the collider that defines the tile 
     */
    void Awake()
    {
        outlineRenderer = tileBase.GetComponent<MeshRenderer>();
        insetRenderer = tileInset.GetComponent<MeshRenderer>();
        tileCollider = tileBase.GetComponent<Collider>();

        SetKnightCollider(false);
    }

    /*
     * Notifies listeners of the new knight colour.
     */
    public void SetKnightColour(Color color)
    {
        OnColorChange?.Invoke(color);
    }

    public void SetBody()
    {
        if (parentCell.body)
        {
            insetRenderer.material.color = Color.black;
        } else
        {
            insetRenderer.material.color = Color.white;
        }
    }

    public void SetGreen()
    {
        SetKnightColour(Color.green);  //green if not free
    }

    public void SetBlue()
    {
        SetKnightColour(Color.blue); //blue if free, regardless of validity
    }

    public void SetRed()
    {
        SetKnightColour(Color.red); //red if targeted, regardless of validity
    }

    public void SetWhite()
    {
        SetKnightColour(Color.white); //white if occupied, regardless of validity
    }

    public void SetYellow()
    {
        SetKnightColour(Color.yellow); //yellow if is a source location
    }


    /*
     * Warps a tile to its correct position based on it's field index
     * and cell dimensions.
     */
    public void UpdateTransform()
    {
        var dimensions = SimulationSettings.Instance.fieldSettings.GetCellDimensions();
        (int x, int z) = coords;

        SetLocation(x * dimensions.x, z * dimensions.y);
        SetDimensions(dimensions);
        if (insetRenderer)
        {
            insetRenderer.material.color = Color.white;
        }
    }

    private void SetDimensions(Vector2 scale)
    {
        tileBase.transform.localScale = new Vector3(scale.x, scale.y, 1);
        tileInset.transform.localScale = new Vector3(scale.x - 0.05f, scale.y - 0.05f, 1);
    }
    private void SetLocation(float x, float z)
    {
        transform.localPosition = new Vector3(x, 0, z);
    }

    public void SetKnightCollider(bool value)
    {
        knightContainer.SetActive(value);
    }

    public Transform GetKnight()
    {
        return knightContainer.transform.GetChild(0);
    }

    public void ShootKnight(ArmourPiece armour, float velocity, float angle, Vector3 aimVector)
    {
        parentCell.knight.RegisterHit(armour, velocity, angle, aimVector);
    }
}
