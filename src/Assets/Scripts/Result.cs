/*
 * Stores a snapshot of one simulation run: for each knight on a field, whether it still has its
 * horse, whether it is alive, its injury counts, and its start and end grid coordinates. Save
 * builds the snapshot and writes it with BinaryFormatter to a path from SimulationSettings. The
 * string constructor reads such a file back.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

// A serializable container class for simulation results
[System.Serializable]
public class Result
{
    public List<KnightValues> knightData;

    [System.Serializable]
    public class KnightValues
    {
        public bool horse;
        public bool alive;
        public int horseInjuries;
        public int knightInjuries;
        /// <summary>
        /// Stored as int tuples rather than Vector2Int. The display reads endPosition as (x, y)
        /// pixel coordinates.
        /// </summary>
        public (int,int) startPosition;
        public (int,int) endPosition;

        public KnightValues(Knight knight)
        {
            horse = knight.horse;
            horseInjuries = knight.horseInjuries;
            knightInjuries = knight.knightInjuries;
            Vector2Int startCoords = knight.startPosition.coords;
            startPosition = (startCoords.x, startCoords.y);
            Vector2Int endCoords = knight.currentPosition.coords;
            endPosition = (endCoords.x, endCoords.y);
            alive = knight.IsAlive();
        }
    }

    public Result(Field field)
    {
        knightData = new List<KnightValues>();
        foreach (Knight knight in field.knights)
        {
            knightData.Add(new KnightValues(knight));
        }
    }

    public Result(string path)
    {
        Load(path);
    }

    public static void Save(Field field)
    {
        using FileStream fs = File.Create(SimulationSettings.Instance.CreateSavePath(field));
        Result result = new Result(field);
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(fs, result);
        fs.Close();
    }

    private void Load(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogError("File not found");
            return;
        }
        using FileStream fs = File.OpenRead(path);
        BinaryFormatter formatter = new BinaryFormatter();
        var newResult = (Result) formatter.Deserialize(fs);
        fs.Close();
        // A deserialized object cannot replace this one, so only its knight list is copied over.
        // When the file is missing the method returns early and knightData stays unset.
        knightData = newResult.knightData;
    }
}
