/// <summary>
/// A cell in the field grid that can be occupied
/// by a knight or remains free
/// </summary>
using UnityEngine;

public class Cell {
    public Knight knight;
    private Texture2D display;
    public Vector2Int coords;
    public bool body = false;
    private Tile3D tile3D;

    public Cell(int x, int y, Texture2D displayImage, Field3D field3D)
    {
        coords = new Vector2Int(x, y);
        display = displayImage;
        // The tile returned by field3D for these coordinates is linked back to this cell; every
        // later colour, collider and visibility change goes through it.
        tile3D = field3D.EnableTile(x, y);
        tile3D.parentCell = this;
    }

    public bool IsEmpty() { return knight == null; }

    public void SetKnight(Knight knight) {
        this.knight = knight;
        tile3D.SetKnightCollider(true);
        updatePixel();
    }

    public void ClearKnight() {
        knight = null;
        tile3D.SetKnightCollider(false);
        updatePixel();
    }

    public Knight InitializeKnight() {
        SetKnight(new Knight(this));
        CellValues values = SimulationSettings.Instance.displayValues;
        // SetKnight has already coloured the tile from the new knight's state; the unharmed colour
        // is then set directly.
        Color colour = values.unharmed;
        tile3D.SetKnightColour(colour);
        return knight;
    }

    public void Disable() {
        tile3D.gameObject.SetActive(false);
    }

    public void Enable() {
        tile3D.gameObject.SetActive(true);
        tile3D.UpdateTransform();
    }

    /// <summary>
    /// Update cell colour according to knight on the cell
    /// </summary>
    private void updatePixel() {
        Color cellColour;
        CellValues values = SimulationSettings.Instance.displayValues;
        if (IsEmpty()) {
            // An empty cell keeps the dead colour while body is set, which is why Knight calls
            // SetBody(true) before ClearKnight when it dies.
            if (body) {
                cellColour = values.dead;
            }
            else {
                cellColour = values.empty;
            }
        }
        else {
            cellColour = knight.GetDisplayColor();
        }
        tile3D.SetKnightColour(cellColour);
    }

    public void SetBody(bool body) {
        // The flag is read by updatePixel, so the cell colour reflects it from the next SetKnight
        // or ClearKnight onward.
        this.body = body;
        tile3D.SetBody();
    }

    public Transform GetTargetTransform() {
        return tile3D.GetKnight();
    }
}
