/*
 * Provides one shared random number source that survives scene loads, and whose draws can be made
 * repeatable by reseeding it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


//Global class to draw rng seeds from
public class Randomizer: MonoBehaviour
{
    static Randomizer instance;
    System.Random rnd;

    public static Randomizer Instance
    {
        get
        {
            if (instance == null) {
                // Created lazily on first use and kept across scene loads, so every static helper
                // draws from the same generator.
                instance = new GameObject().AddComponent<Randomizer>();
                instance.gameObject.name = "Randomizer";
                DontDestroyOnLoad(instance);
            }

            return instance;
        }
    }

    Randomizer()
    {
        rnd = new System.Random();
    }

    public static void SetSeed(int seed)
    {
        // Replaces the generator, so later draws repeat for the same seed.
        Instance.rnd = new System.Random(seed);
    }

    //returns a random value between 0 and 1
    public static float Percent()
    {
        return (float)Instance.rnd.NextDouble();
    }

    //returns true if a random value is less than 50%, ergo 50% chance of success
    public static bool FlipCoin()
    {
        return Percent() < 0.5;
    }

    public static void Shuffle<T>(List<T> list, int from, int to)
    {
        for (int i = from; i < to; i++)
        {
            // Picks j from i up to to minus one, a Fisher-Yates pass limited to indices
            // from..to-1.
            int j = Instance.rnd.Next(i, to);
            (list[j], list[i]) = (list[i], list[j]);
        }
    }

    public static void Shuffle<T>(List<T> list)
    {
        Shuffle<T>(list, 0, list.Count);
    }

    public static int Range(int start, int end)
    {
        return Instance.rnd.Next(start, end);
    }

    public static float Range(float start, float end)
    {
        // Scales the 0..1 draw onto the span from start to end.
        float percent = Percent() * (end-start);
        return start + percent;
    }
}
