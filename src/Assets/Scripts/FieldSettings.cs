/*
 * Holds the field layout: formation size, cell size in meters, side padding, and the scrum
 * distance kept both in meters and in tiles. Settings are read back as JSON from settings.dat in a
 * run directory, and they yield the grid size and knight count.
 */
using System.IO;
using UnityEngine;
using System;

[Serializable]
public class FieldSettings
{
    /// <summary>
    /// Derived by SetScrumDistance, so change meters or cell length only through the methods to
    /// keep this in step.
    /// </summary>
    public int scrumDistanceTiles;
    public float horseSpeed = 10f;

    // Field control variables
    public int knightFormationWidth = 10;
    public int knightFormationDepth = 2;

    public float cellWidth = 2f;
    public float cellLength = 3f;

    public int padding = 10; // On each side

    public float scrumDistanceMeters = 30f;


    public FieldSettings()
    {
        SetScrumDistance(scrumDistanceMeters);
    }

    public (int, int) GetFieldDimensions()
    {
        // With the defaults, width is 10 + 2*10 = 30 and length is 10 scrum tiles + 2 rows of
        // depth = 12.
        return (knightFormationWidth + padding*2, scrumDistanceTiles + knightFormationDepth);
    }

    public int GetTotalKnights()
    {
        return knightFormationWidth * knightFormationDepth;
    }

    public Vector2 GetCellDimensions()
    {
        return new Vector2(cellWidth, cellLength);
    }

    public Vector2Int GetFormationDimensions()
    {
        return new Vector2Int(knightFormationWidth, knightFormationDepth);
    }

    public static FieldSettings Load(string directory)
    {
        string path = Path.Combine(directory, "settings.dat");
        string json = File.ReadAllText(path);
        return JsonUtility.FromJson<FieldSettings>(json);
    }

    public void SetScrumDistance(float meters)
    {
        scrumDistanceMeters = meters;
        // Rounds up, so a partial cell counts as a whole tile: 30 m / 3 m gives 10 tiles, and 31 m
        // gives 11.
        scrumDistanceTiles = Mathf.CeilToInt(meters / cellLength);
    }

    // This method also updates the scrum distance tiles since it depends on the cell length.
    public void UpdateCellLength(float meters)
    {
        cellLength = meters;
        SetScrumDistance(scrumDistanceMeters);
    }
}
