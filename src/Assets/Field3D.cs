using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CameraTrack))]
public class Field3D : MonoBehaviour
{
    public Tile3D tileTemplate;
    public Vector2 scale = new Vector2(2, 3);
    public int width;
    public int length;
    private int maxWidth;
    private int maxLength;

    public Tile3D[,] tiles;

    private FieldSettings settings;

    public List<Formation> archerFormations = new List<Formation>();

    public delegate void OnFieldUpdate();
    public OnFieldUpdate onFieldUpdate;

    public LineRenderer scrumLine;

    /*
     * Initialized the tiles array (a big ass array, cor blimey)
     * and retrieves the player settings.
     */
    private void Awake()
    {
        tiles = new Tile3D[2000, 500];
        settings = SimulationSettings.Instance.fieldSettings;

        scrumLine = GetComponent<LineRenderer>();
    }


    /*
     * Checks if anything related to the tiles has chnaged,
     * and then updates them. If nothing has changed, then
     * this saves us updating every frame
     */
    void Update()
    {
        UpdateTileDimensions();
        GetScrumLine();
    }

    /*
     * Checks if the tiles dimensions have been updated, and what their
     * new dimensions are.
     */
    private bool CheckTileDimensionChanges()
    {
        var dimensions = settings.GetCellDimensions();

        //If the dimensions have changed, return true and update this tile's dimensions
        if (scale != dimensions)
        {
            scale = new Vector2(dimensions.x, dimensions.y);
            return true;
        }

        return false;
    }


    /*
     * Activates or initalizes a tile at the given position.
     */
    public Tile3D EnableTile(int x, int y)
    {
        if (tiles[x, y] is null)
        {
            Tile3D tile = Instantiate(tileTemplate, transform);
            tiles[x, y] = tile;

            tile.coords = (x, y);
            tile.UpdateTransform();
            tile.gameObject.SetActive(true);
        }
        else
        {
            tiles[x, y].gameObject.SetActive(true);
            tiles[x, y].UpdateTransform();
        }

        return tiles[x, y];
    }

    /*
     * Disables a tile at a given position
     */
    public void DisableTile(int x, int y)
    {
        Tile3D tile = tiles[x, y];
        if (tile is null) return;

        tile.gameObject.SetActive(false);
    }

    /*
     * Checks if the tile dimensions have changed,
     * and if so updates them
     */
    public void UpdateTileDimensions()
    {
        if (!CheckTileDimensionChanges()) return;

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < length; y++)
            {
                tiles[x, y].UpdateTransform();
            }
        }

        UpdateScrumLine();
        ResetArchers();
        onFieldUpdate?.Invoke();
    }

    public void UpdateFieldDimensions()
    {
        var dims = settings.GetFieldDimensions();
        width = dims.Item1;
        length = dims.Item2;

        UpdateScrumLine();
        ResetArchers();
        onFieldUpdate?.Invoke();
    }

    public void DestroyTiles()
    {
        if (maxWidth == 0) return;
        for (int x = 0; x < maxWidth; x++)
        {
            for (int y = 0; y < maxLength; y++)
            {
                Destroy(tiles[x, y].gameObject);
            }
        }
    }

    public (Vector3 left, Vector3 right) GetScrumLine()
    {
        var left = new Vector3(-scale.x / 2 - scale.x * 5, 0, length * scale.y - scale.y/2);
        var right = left + new Vector3((width + 10) * scale.x, 0, 0);
        return (left, right);
    }

    public void UpdateScrumLine()
    {
        var line = GetScrumLine();
        var left = line.left;
        var right = line.right;

        scrumLine.SetPosition(0, left);
        scrumLine.SetPosition(1, right);
    }

    public void UpdateArcherSettings()
    {
        foreach (Formation formation in archerFormations)
        {
            formation.UpdateArcherSettings();
        }
    }

    public void ResetArchers()
    {
        foreach (Formation formation in archerFormations)
        {
            formation.ResetArchers();
        }
    }
}
