/*
 * Colors for each cell state, set in the Inspector, with these defaults.
 */
using UnityEngine;

[System.Serializable]
public class CellValues : MonoBehaviour {
    public Color empty = Color.white;
    public Color unharmed = Color.green;
    public Color injured = Color.red;
    public Color onFoot = Color.yellow;
    public Color dead = Color.black;
}
