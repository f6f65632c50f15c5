/*
 * Links seventeen ArmourPiece references, eight for the rider and nine for the horse, to one
 * serializable record of their thickness values. Save reads each piece's thickness field directly.
 * Load writes each value back through SetArmourThickness. Awake captures one snapshot, and
 * ReloadSnapshot feeds it back through Load, restoring the thicknesses the pieces had when the
 * object woke.
 */
using System;
using UnityEngine;

/// <summary>
/// Adding this component makes Unity also add a CameraController to the same GameObject.
/// </summary>
[RequireComponent(typeof(CameraController))]
public class KnightHitMesh : MonoBehaviour
{
    public ArmourPiece arms;
    public ArmourPiece boots;
    public ArmourPiece chest;
    public ArmourPiece gloves;
    public ArmourPiece helmet;
    public ArmourPiece gear;
    public ArmourPiece legs;
    public ArmourPiece shoulders;

    public ArmourPiece horse;
    public ArmourPiece horseBack;
    public ArmourPiece blanket;
    public ArmourPiece horseChest;
    public ArmourPiece harness;
    public ArmourPiece mask;
    public ArmourPiece neck;
    public ArmourPiece saddle;
    public ArmourPiece stirups;

    private SavedSettings snapshot;

    void Awake()
    {
        // The snapshot is taken once, so it records the starting thicknesses before any later Load
        // or SetArmourThickness call changes them.
        snapshot = Save();
    }

    public SavedSettings Save()
    {
        // Each call builds a new record of float copies, so later changes to the armour do not
        // alter a record already returned.
        return new SavedSettings()
        {
            arms = arms.thickness,
            boots = boots.thickness,
            chest = chest.thickness,
            gloves = gloves.thickness,
            helmet = helmet.thickness,
            gear = gear.thickness,
            legs = legs.thickness,
            shoulders = shoulders.thickness,

            horse = horse.thickness,
            horseBack = horseBack.thickness,
            blanket = blanket.thickness,
            horseChest = horseChest.thickness,
            harness = harness.thickness,
            mask = mask.thickness,
            neck = neck.thickness,
            saddle = saddle.thickness,
            stirups = stirups.thickness
        };
    }

    /// <summary>
    /// saved must not be null, because every line reads a field from it. Fields are applied in the
    /// same order Save reads them.
    /// </summary>
    public void Load(SavedSettings saved)
    {
        arms.SetArmourThickness(saved.arms);
        boots.SetArmourThickness(saved.boots);
        chest.SetArmourThickness(saved.chest);
        gloves.SetArmourThickness(saved.gloves);
        helmet.SetArmourThickness(saved.helmet);
        gear.SetArmourThickness(saved.gear);
        legs.SetArmourThickness(saved.legs);
        shoulders.SetArmourThickness(saved.shoulders);

        horse.SetArmourThickness(saved.horse);
        horseBack.SetArmourThickness(saved.horseBack);
        blanket.SetArmourThickness(saved.blanket);
        horseChest.SetArmourThickness(saved.horseChest);
        harness.SetArmourThickness(saved.harness);
        mask.SetArmourThickness(saved.mask);
        neck.SetArmourThickness(saved.neck);
        saddle.SetArmourThickness(saved.saddle);
        stirups.SetArmourThickness(saved.stirups);
    }

    public void ReloadSnapshot()
    {
        // Nothing else in this class assigns snapshot, so every call restores the same values
        // captured in Awake.
        Load(snapshot);
    }

    /// <summary>
    /// Marked Serializable so Unity can serialize the record. It has one float per ArmourPiece
    /// field, with the same names.
    /// </summary>
    [Serializable]
    public class SavedSettings
    {
        public float arms;
        public float boots;
        public float chest;
        public float gloves;
        public float helmet;
        public float gear;
        public float legs;
        public float shoulders;

        public float horse;
        public float horseBack;
        public float blanket;
        public float horseChest;
        public float harness;
        public float mask;
        public float neck;
        public float saddle;
        public float stirups;
    }
}
