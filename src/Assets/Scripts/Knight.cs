using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knight presence in cell
/// </summary>
[System.Serializable]
public class Knight
{
    public bool horse = true;
    public int horseInjuries = 0;
    public int knightInjuries = 0;
    /// <summary>
    /// Directions are numbered clockwise starting from up, so index 4 is opposite index 0 and
    /// neighbouring indices differ by 45 degrees. Grid +y corresponds to world forward.
    /// </summary>
    public static Vector2Int[] moves = {
        new Vector2Int(0, 1), //up
        new Vector2Int(1, 1), //up-right
        new Vector2Int(1, 0), //right
        new Vector2Int(1, -1), //down-right
        new Vector2Int(0, -1), //down
        new Vector2Int(-1, -1), //down-left
        new Vector2Int(-1, 0), //left
        new Vector2Int(-1, 1) //up-left
    };
    public float speed;
    public float maxSpeed;
    private float speedTracker;
    private Vector3 lastHit;
    private bool flinching = false;
    private int directionIndex = 0;
    private bool fleeing = false;
    public Cell startPosition;
    public Cell currentPosition;
    private List<Vector2Int> availableMoves;
    private bool dead = false;

    public Knight(Cell startPosition)
    {
        maxSpeed = SimulationSettings.Instance.fieldSettings.horseSpeed;
        setInitialValues();
        this.startPosition = startPosition;
        currentPosition = startPosition;
        availableMoves = new List<Vector2Int>();
    }

    private void setInitialValues() {
        horse = true;
        horseInjuries = 0;
        knightInjuries = 0;
        speed = maxSpeed;
        speedTracker = 0;
        flinching = false;
        directionIndex = 0;
        fleeing = false;
        dead = false;
    }

    /// <summary>
    /// Check if the knight is alive
    /// </summary>
    /// <returns>True if alive</returns>
    public bool IsAlive() { return knightInjuries < 3; }

    /// <summary>
    /// Check if the knight can move yet
    /// </summary>
    /// <returns>True if can move</returns>
    public bool CanMove() {
        // speed/maxSpeed sets the fraction of calls that produce a move, and the remainder carries
        // over. At half of maxSpeed the knight moves on every second call.
        speedTracker += speed;
        if (speedTracker >= maxSpeed) {
            speedTracker -= maxSpeed;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Get the direction index for the left
    /// </summary>
    /// <returns>Left direction index</returns>
    private int Left() {
        // Adding 7 rather than subtracting 1 keeps the result non-negative, since C# % keeps the
        // sign of the left operand.
        return (directionIndex + 7) % 8;
    }

    /// <summary>
    /// Get the direction index for the right
    /// </summary>
    /// <returns>Right direction index</returns>
    private int Right() {
        return (directionIndex + 1) % 8;
    }

    public void SteerHorse() {
        int targetDirection = fleeing ? 4 : 0;

        //on target
        if (directionIndex == targetDirection) { return; }

        //opposite to target
        if (directionIndex == (targetDirection + 4) % 8) {
            directionIndex = Randomizer.FlipCoin() ? Left() : Right();
            return;
        }

        //to the left
        if (directionIndex < 4) {
            // Turns only one step per call, so a heading of 3 needs three calls to get back to 0.
            directionIndex = Left();
            return;
        }

        //to the right
        directionIndex = Right();
    }

    private int VectorToDirection(Vector3 directionVector) {
        // The angle from forward divided by 45 gives 0 to 4. Vectors on the left half are mirrored
        // to 8 minus that value. For example, (-1,0,1) is 45 degrees, giving 1, and mirrors to 7
        // (up-left).
        int result = Mathf.RoundToInt(Vector3.Angle(directionVector, Vector3.forward) / 45f) % 8;
        if (Vector3.Angle(directionVector, Vector3.right) > 90f) {
            result = (8 - result) % 8;
        }
        return result;
    }

    public void UpdateDirection() {
        if (flinching) {
            directionIndex = VectorToDirection(lastHit);
            flinching = false;
            // After a flinch the move accumulator restarts at a random point, so the knight's next
            // move comes at a random time.
            speedTracker = maxSpeed * Randomizer.Percent();
        } else { //regardless of being fleeing or not
            SteerHorse();
        }
    }

    public void GetMoveOptions() {
        availableMoves.Clear();
        availableMoves.Add(moves[directionIndex]); //the direction the knight is currently heading in is always an option
        if (flinching) { return; }

        availableMoves.Add(moves[Left()]);
        availableMoves.Add(moves[Right()]);

        //a wounded horse picks among all directions at random
        if (horse && horseInjuries > 0) {
            Randomizer.Shuffle(availableMoves);
        } else {
            Randomizer.Shuffle(availableMoves, 1, 3);
        }
    }

    /// <summary>
    /// Attempt to make the given move
    /// </summary>
    /// <param name="move"></param>
    /// <returns>True if move successful, false if obstructed</returns>
    private bool TryMove(Vector2Int move, Field field)
    {
        Cell cell;
        if (field.tryGetCell(currentPosition.coords + move, out cell)) {
            if (cell.IsEmpty()) {
                // The old cell is cleared before the new one is set, so the knight is only ever
                // recorded on one cell.
                currentPosition.ClearKnight();
                currentPosition = cell;
                currentPosition.SetKnight(this);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Move the knight to an adjacent cell in the grid
    /// </summary>
    public void TakeMove(Field field) {
        if (!IsAlive())
        {
            return; //not active
        }
        if (!CanMove()) {
            return; //not ready to move
        }

        UpdateDirection();
        GetMoveOptions();

        if (availableMoves.Count == 0) {
            return; //no moves available
        }

        //moves evaluated in order of preference
        foreach (Vector2Int move in availableMoves) {
            if (TryMove(move, field)) {
                return; //move successful
            }
        }
    }

    /// <summary>
    /// Respond to arrow hit from an archer
    /// </summary>
    public void RegisterHit(ArmourPiece armour, float velocity, float angle, Vector3 aimVector) {
        bool wounded = PunctureCalculator.EvaluateShot(angle, velocity, armour.thickness);
        if (!wounded) {
            return;
        }
        if (armour.horse) {
            DamageHorse(aimVector);
        } else {
            DamageKnight();
        }
    }

    public void DamageHorse(Vector3 arrowPath)
    {
        lastHit = arrowPath;
        flinching = true; //the horse will deviate from its course after being hit
        horseInjuries += 1;
        // Assuming Percent stays within 0 to 1, a first injury never slows the horse, while a
        // second does about half the time.
        float wounding = Randomizer.Percent() * horseInjuries;
        if (wounding > 1f) {
            float deduction = maxSpeed * 0.05f;
            speed -= deduction;
            // The speed cut is also credited to the tracker so the reduction does not push back
            // the move currently building up.
            speedTracker += deduction;
        }
        // UpdateHorse runs first because losing the horse adds a knight injury that UpdateKnight
        // must see.
        UpdateHorse();
        UpdateKnight();
    }

    public void UpdateHorse()
    {
        if (horse && horseInjuries > 1) {
            horse = false;
            knightInjuries += 1;
            // For example, maxSpeed 10 with 1 knight injury gives a speed of 4.
            speed = (maxSpeed / 2f) - knightInjuries;
        }
    }

    public void DamageKnight()
    {
        knightInjuries += 1;
        UpdateKnight();
    }

    public void UpdateKnight()
    {
        // The dead flag makes the body get laid down only once.
        if (!IsAlive() && !dead) {
            // The body is set before clearing so the recolour inside ClearKnight paints the dead
            // colour rather than the empty one.
            currentPosition.SetBody(true);
            currentPosition.ClearKnight();
            dead = true;
        }
    }

    public Color GetDisplayColor() {
        CellValues values = SimulationSettings.Instance.displayValues;
        if (horse) {
            if (horseInjuries == 0) {
                return values.unharmed;
            } else {
                return values.injured;
            }
        } else {
            return values.onFoot;
        }
    }

    public void ResetSimulation()
    {
        currentPosition.SetBody(false);
        // Another knight may have moved onto this cell after this one died, and that knight must
        // not be evicted.
        if (currentPosition.knight == this) {
            currentPosition.ClearKnight();
        }
        currentPosition = startPosition;
        currentPosition.SetKnight(this);
        currentPosition.SetBody(false);
        setInitialValues();
    }

    public Transform GetTargetTransform() {
        return currentPosition.GetTargetTransform();
    }

    /// <summary>
    /// Counts occupied cells among the 8 neighbours. Bodies and cells off the field do not count.
    /// </summary>
    public int CountNeighbours() {
        Field field = SimulationSettings.Instance.GetField();
        Cell cell;
        int result = 0;
        foreach (Vector2Int move in moves) {
            if (field.tryGetCell(currentPosition.coords + move, out cell)) {
                result += cell.IsEmpty() ? 0 : 1;
            }
        }
        return result;
    }
}
