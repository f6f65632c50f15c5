/*
 * Builds a fixed 13 by 13 tile grid for a target-practice demo and parents an archer and a camera
 * hook to the knight on the centre tile. Each frame it reapplies tile transforms or archer
 * placement only when the watched values have changed. Archer moves reach the cone through the
 * UpdateArcherCone delegate.
 */
using UnityEngine;

public class DemoField3D : MonoBehaviour
{
    public Tile3D tileTemplate;
    public Vector2 scale = new Vector2(2, 3);

    public DemoArcher archer;

    private int width;
    private int length;

    private float lastX;
    private float lastY;

    private Tile3D[,] tiles;

    public int archerDistance;
    public float archerRotation;

    private int lastDist;
    private float lastRot;

    private Transform target;

    public delegate void OnArcherPositionUpdate();
    public OnArcherPositionUpdate UpdateArcherCone;

    public Transform cameraHook;
    private Vector3 cameraOffset;

    // Start is called before the first frame update
    void Start()
    {
        lastX = scale.x;
        lastY = scale.y;

        // Setting these to -1 makes the first UpdateArcherPosition call run unless the inspector
        // values are exactly -1.
        lastDist = -1;
        lastRot = -1;

        width = 13;
        length = 13;

        tiles = new Tile3D[width, length];

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < length; y++)
            {
                Tile3D tile = Instantiate(tileTemplate, transform);
                tiles[x, y] = tile;
                tile.coords = (x, y);
                tile.UpdateTransform();
            }
        }

        tileTemplate.gameObject.SetActive(false);

        cameraOffset = cameraHook.localPosition;

        SetupTargetPractice();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateDimensions();
        UpdateArcherPosition();
    }

    /*
     * Checks if the tile dimensions have changed,
     * and if so updates them
     */
    void UpdateDimensions()
    {
        if (lastX == scale.x && lastY == scale.y) return;

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < length; y++)
            {
                tiles[x, y].UpdateTransform();
            }
        }

        lastX = scale.x;
        lastY = scale.y;
    }

    void SetupTargetPractice()
    {
        // Both loops run from 5 to width-6, so on the 13-wide grid only the centre 3 by 3 block,
        // tiles 5 to 7, gets knight colliders.
        for (int x = 5; x < width - 5; x++)
        {
            for (int y = 5; y < length - 5; y++)
            {
                tiles[x, y].SetKnightCollider(true);
            }
        }


        // (13-1)/2 = 6 picks the middle tile, and the archer and camera hook follow its knight.
        target = tiles[(width - 1)/ 2, (length - 1)/ 2].GetKnight();

        archer.transform.parent = target;
        archer.target = target;
        UpdateArcherPosition();

        archer.UpdateSettings();

        archer.SetupCone();

        // Assigned after the first UpdateArcherPosition call, so that call skips the null delegate
        // and SetupCone builds the cone instead.
        UpdateArcherCone = new OnArcherPositionUpdate(archer.UpdateConeDimensions);

        cameraHook.parent = target;
        cameraHook.localPosition = cameraOffset;
        cameraHook.LookAt(target);
    }

    void UpdateArcherPosition()
    {
        if (lastDist == archerDistance && lastRot == archerRotation) return;

        // The archer is placed archerDistance along the target's forward, swung archerRotation
        // degrees about world up through the target, then turned to face it.
        archer.transform.localPosition = target.forward * archerDistance;

        archer.transform.RotateAround(target.position, Vector3.up, archerRotation);
        archer.transform.LookAt(target);

        lastDist = archerDistance;
        lastRot = archerRotation;

        UpdateArcherCone?.Invoke();
    }

    public void UpdateArcherSettings()
    {
        archer.UpdateSettings();
        UpdateArcherCone?.Invoke();
    }

    public void SetGalleryCamera()
    {
        Camera.main.transform.position = cameraHook.position;
        Camera.main.transform.rotation = cameraHook.rotation;
    }
}
