/// <summary>
/// Grid-style representation of field of battle
/// </summary>
using System.Collections.Generic;
using UnityEngine;

public class Field
{
    public FieldSettings settings;
    /// <summary>
    /// Fixed-capacity grid indexed [x, y], where x runs across the width and y along the length;
    /// cells are created on first use, so field dimensions beyond 2000 by 500 fall outside it.
    /// </summary>
    private Cell[,] grid = new Cell[2000, 500];
    public List<Knight> knights = new List<Knight>();
    public List<Formation> archerFormations = new List<Formation>();
    public int length;
    public int width;
    private int maxLength;
    private int maxWidth;
    public int alive;
    public Texture2D displayImage;
    public bool scrumReached;
    public Field3D field3D;

    public Field(Field3D fieldModel)
    {
        field3D = fieldModel;
        // This declares a local; the settings field is first assigned in SetupKnights.
        FieldSettings settings = SimulationSettings.Instance.fieldSettings;
    }

    public void UpdateSettings()
    {
        DestroyArcherFormations();
        displayImage = initializeDisplay();
        scrumReached = false;
        SetupKnights();
        updateDisplay();
    }

    public void UpdateFieldDimensions() {
        // Knights are removed first so no knight stays on a cell that is about to be disabled.
        ClearKnights();
        (int f_width, int f_length) = SimulationSettings.Instance.fieldSettings.GetFieldDimensions();

        if (f_width > maxWidth) { maxWidth = f_width; }
        if (f_length > maxLength) { maxLength = f_length; }

        // Looping over the larger of the old and new sizes lets cells outside the new area be
        // disabled rather than left visible; e.g. old 40×100 and new 30×120 visits x 0–39 and y
        // 0–119, enabling x<30 and disabling the rest, and never-created cells are skipped.
        int maximumWidth = Mathf.Max(width, f_width);
        int maximumLength = Mathf.Max(length, f_length);
        for (int x = 0; x < maximumWidth; x++) {
            for (int y = 0; y < maximumLength; y++)
            {
                if (x < f_width && y < f_length) {
                    EnableCell(x, y);
                } else
                {
                    DisableCell(x, y);
                }
            }
        }

        // Knights are placed by indexing the grid directly, so this works before width and length,
        // which tryGetCell checks, are updated below.
        SetupKnights();

        width = f_width;
        length = f_length;
        field3D.UpdateFieldDimensions();
    }

    private void EnableCell(int x, int y)
    {
        if (grid[x,y] == null) {
            grid[x, y] = new Cell(x, y, displayImage, field3D);
        }
        else
        {
            grid[x, y].Enable();
        }
    }

    public void DisableCell(int x, int y) {
        if (grid[x, y] == null) { return; }
        grid[x, y].Disable();
    }

    private void ClearKnights() {
        foreach (Knight knight in knights)
        {
            knight.currentPosition.ClearKnight();
        }
        knights.Clear();
    }

    private void SetupKnights() {
        ClearKnights();

        //initialize
        settings = SimulationSettings.Instance.fieldSettings;
        // Knights fill columns padding to padding+knightFormationWidth−1 and rows
        // knightFormationDepth−1 down to 0, column by column; e.g. padding 5, width 3, depth 2
        // gives (5,1),(5,0),(6,1),(6,0),(7,1),(7,0), six knights, and these cells must already
        // exist.
        for (int x = settings.padding; x < settings.knightFormationWidth + settings.padding; x++)
        {
            for (int y = settings.knightFormationDepth - 1; y >= 0; y--)
            {
                knights.Add(grid[x, y].InitializeKnight());
            }
        }
        alive = knights.Count;
    }

    public void DestroyArcherFormations() {
        foreach (Formation formation in archerFormations)
        {
            Object.Destroy(formation.gameObject);
        }
        archerFormations.Clear();
    }

    public bool tryGetCell(Vector2Int coords, out Cell cell) {
        if (coords.x < 0 || coords.x >= width ||
            coords.y < 0 || coords.y >= length)
        {
            cell = null;
            // Only leaving the far edge (y ≥ length) counts as reaching the scrum; stepping off
            // the sides or back just blocks the move.
            scrumReached |= coords.y >= length;
            return false;
        }
        else {
            cell = grid[coords.x, coords.y];
            return true;
        }
    }

    /// <summary>
    /// Move knights on a turn by turn basis
    /// </summary>
    public void MoveKnights() {
        // Knights move in list order, so earlier knights claim contested cells first.
        foreach (Knight knight in knights)
        {
            knight.TakeMove(this);
        }
        updateDisplay();
    }

    public void Barrage() {
        foreach (Knight knight in knights)
        {
            if (knight.IsAlive()) {
                // Each living knight has a 2% chance per call of a horse hit from straight ahead;
                // alive drops only when that hit kills it.
                if (Randomizer.Percent() < 0.02f) {
                    knight.DamageHorse(Vector3.forward);
                    if (!knight.IsAlive())
                    {
                        alive--;
                    }
                }
            }
        }
    }

    public void TestBarrage() {
        // alive is recounted from the full list, and only living knights are offered as targets to
        // each formation held by field3D.
        alive = knights.Count;
        List<Knight> aliveKnights = new List<Knight>();
        foreach (Knight knight in knights)
        {
            if (knight.IsAlive()) {
                aliveKnights.Add(knight);
            } else
            {
                alive--;
            }
        }

        foreach (Formation formation in field3D.archerFormations)
        {
            formation.Barrage(aliveKnights);
        }
    }

    public int GetArrowsFired() {
        int total = 0;
        foreach (Formation formation in field3D.archerFormations)
        {
            total += formation.GetArrowsFired();
        }
        return total;
    }

    /// <summary>
    /// Check if simulation has completed
    /// </summary>
    /// <returns>True if simulation complete</returns>
    public bool checkComplete() {
        // Complete once any knight has reached the scrum or no knight is left alive.
        return scrumReached || !(alive > 0);
    }

    private Texture2D initializeDisplay() {
        Texture2D display = new Texture2D(width, length, TextureFormat.ARGB32, 3, true);
        display.filterMode = FilterMode.Point;
        display.Apply();
        return display;
    }

    private void updateDisplay() {
    }

    /// <summary>
    /// Reset the grid and its knights for another simulation
    /// </summary>
    public void Reset() {
        // Knights go back to their start cells and counters are restored, while grid dimensions
        // and knight placement stay as last set up.
        foreach (Knight knight in knights) {
            knight.ResetSimulation();
        }
        field3D.ResetArchers();
        alive = knights.Count;
        scrumReached = false;
        updateDisplay();
    }
}
