/*
 * Holds one float per armour piece of a knight and its horse, serializable so Unity can store and
 * edit it; the empty constructor leaves every field at zero.
 */
using UnityEngine;

[System.Serializable]
public class ArmourSettings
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

    public ArmourSettings()
    {

    }
}
