/*
 * Maps an arrow mass and a bow draw weight to a launch velocity through a flat lookup table, and
 * caches one Bow per index pair in a lazily created singleton. getBow turns the two indices into
 * gram and pound values, and CalculateLaunchVelocity searches them back to indices, reads the
 * table, rejects -1 entries and converts feet per second to metres per second. GetLaunchVelocity
 * reads the same table straight from indices, with no check and no conversion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A singleton defining all valid arrow+bow combinations.
/// </summary>
public class BowManager : MonoBehaviour
{
    public static int[] validDrawWeights =  { 100,  110,  120,  130,  140,  150,  160,  170,  180 }; // pounds
    public static int[] validProjectileMass={ 65,   75,   85,   100,  115,  130}; // grams
    /// <summary>
    /// One row of nine columns per mass index, one column per draw weight, so the entry is at 9 *
    /// massIndex + drawIndex and -1 marks a combination with no value; for 85 g (index 2) at 120 lb
    /// (index 2) that is entry 20, 171.663 ft/s, about 52.32 m/s after conversion.
    /// </summary>
    public static float[] velocityTable = {
        177.858f, 186.795f, -1, -1, -1, -1, -1, -1, -1,
        167.21f, 175.225f, 179.214f, 185.786f, 191.894f, 197.585f, -1, -1, -1,
        160.107f, 167.685f, 171.663f, 179.939f, 183.9f, 189.863f, 194.997f, 200.36f, 205.405f, 
        -1, 157.513f, 162.389f, 168.128f, 173.658f, 179.43f, 184.812f, 189.627f, 194.398f,
        -1, -1, 154.526f, 159.956f, 165.156f, 170.463f, 175.191f, 180.252f, 184.799f,
        -1, -1, -1, 152.537f, 157.731f, 162.654f, 167.327f, 172.126f, 176.536f
    }; // ft/s

    private static BowManager instance;

    public static BowManager Instance {
        get {
            if (instance == null)
            {
                // The first access builds a new GameObject to carry the component, and
                // DontDestroyOnLoad keeps it across scene loads.
                instance = new GameObject().AddComponent<BowManager>();
                instance.gameObject.name = "Bow Manager";
                DontDestroyOnLoad(instance);
            }
            return instance;
        }
    }

    /// <summary>
    /// Keyed by (mass index, draw weight index) in that order; the dictionary is created on the
    /// first getBow call.
    /// </summary>
    private Dictionary<(int, int), Bow> bows;

    public Bow getBow(int projectileWeightIndex, int drawWeightIndex)
    {
        if (bows == null) {
            bows = new Dictionary<(int, int), Bow>();
        }

        if (bows.TryGetValue((projectileWeightIndex, drawWeightIndex), out Bow bow)){
            return bow;
        }
        
        // An index outside either array, or a table entry of -1, throws here before anything is
        // added, so a failed pair is never cached.
        int projectileMass = validProjectileMass[projectileWeightIndex];
        int drawWeight = validDrawWeights[drawWeightIndex];
        float launchVelocity = CalculateLaunchVelocity(projectileMass, drawWeight);
        bow = new Bow(drawWeight, projectileMass, launchVelocity);
        bows.Add((projectileWeightIndex, drawWeightIndex), bow);
        return bow;
    }

    public static float GetLaunchVelocity(int massIndex, int drawWeightIndex){
        // Returns the raw table value in ft/s, which can be -1 for a combination with no value.
        return velocityTable[validDrawWeights.Length * massIndex + drawWeightIndex];
    }

    /// <summary>
    /// Returns the arrow's initial velocity from the combination of bow draw and arrow mass.
    /// </summary>
    /// <param name="projectileGrams">The mass of the projectile in grams.</param>
    /// <param name="drawWeightPounds">The draw weight of the bow in pounds.</param>
    /// <returns>The initial velocity of the arrow in meters per second. Throws if the combination is invalid.</returns>
    private float CalculateLaunchVelocity(int projectileGrams, int drawWeightPounds)
    {
        int massIndex = -1; int drawIndex = -1;
        for (int i = 0; i < validProjectileMass.Length; i++) {
            if (validProjectileMass[i] == projectileGrams) {
                massIndex = i;
                break;
            }
        }
        for (int i = 0; i < validDrawWeights.Length; i++) {
            if (validDrawWeights[i] == drawWeightPounds) {
                drawIndex = i;
                break;
            }
        }

        if (massIndex == -1 || drawIndex == -1) {
            throw new IndexOutOfRangeException(
                String.Format("invalid bow properties selected: drawWeight {0}, mass {1}", drawWeightPounds, projectileGrams)
            );
        }

        float velocity =  velocityTable[validDrawWeights.Length * massIndex + drawIndex];

        if (velocity == -1) {
            throw new IndexOutOfRangeException(
                String.Format("invalid draw weight/arrow mass combination: drawWeight {0}, mass {1}", drawWeightPounds, projectileGrams)
            );
        }
        // One foot is 0.3048 metres.
        return velocity * 0.3048f; // convert initial vel to metres
    }
}
