/*
 * Draws random values from a centre value plus a whole number of steps; with zero increments it
 * returns the centre unchanged, and Copy gives a separate instance with the same three numbers.
 */
using UnityEngine;

[System.Serializable]
public class Increments {
    public float avg;
    public float step;
    public int increments;

    public Increments(float avg, float step, int increments) {
        this.avg = avg;
        this.step = step;
        this.increments = increments;
    }

    public float PickValue(){
        if (increments == 0) {
            return avg;
        }
        float addition = step * Randomizer.Range(-increments, increments + 1);
        return avg + addition;
    }

    public Increments Copy() {
        return new Increments(avg, step, increments);
    }

    private float CalculateLaunchVelocity() {
        return 0f;
    }
}
