/*
 * Tests the single rules of the simulation: puncture thresholds, how knights move, flinch, take
 * wounds and restart, aim penalties and bow picks, and target selection. It also covers field
 * dimensions and their saving, saved results, menu input checks, and what a restart or a new batch
 * resets. Classes that clear EngineLoop in their constructor start from empty static state.
 * Classes that call Scene.Start in a field initializer get a fresh scene per test, because xUnit
 * builds a new instance of the class for each test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PunctureCalculatorTests
{
    public PunctureCalculatorTests() => EngineLoop.Clear();

    /// <summary>
    /// Sets the arrow mass index on the shared settings first, because the threshold is read for
    /// the current mass.
    /// </summary>
    static float Threshold(int massIndex, float thickness, float angle)
    {
        SimulationSettings.Instance.archerFormationSettings.projectileMassIndex = massIndex;
        return PunctureCalculator.GetPunctureThreshold(thickness, angle);
    }

    [Fact]
    public void ThicknessRowsRunFromOneToTwoAndNoArmourAlwaysGivesWay()
    {
        // At 0° and mass index 3, thicknesses under 2 read 0, while 2 and 3 both read 54.
        Assert.Equal(new[] { 0f, 0f, 54f, 54f }, new[] { 1f, 1.75f, 2f, 3f }.Select(t => Threshold(3, t, 0f)));
        Assert.Equal(0f, Threshold(3, 0f, 30f));
        Assert.True(PunctureCalculator.EvaluateShot(30f, 1f, 0f));
        // 54 with 2 punctures and 53 does not, so a value equal to the threshold of 54 read above
        // is enough.
        Assert.True(PunctureCalculator.EvaluateShot(0f, 54f, 2f));
        Assert.False(PunctureCalculator.EvaluateShot(0f, 53f, 2f));
    }

    [Fact]
    public void AngleRowsStayWithinTheArrowsMass()
    {
        // At 2 mm the angle rows step 54, 55, 56 and then jump to 100 at 30°.
        Assert.Equal(new[] { 54f, 55f, 56f, 100f }, new[] { 0f, 10f, 20f, 30f }.Select(a => Threshold(3, 2f, a)));
        Assert.Equal(58f, Threshold(3, 1.5f, 60f));
        Assert.Equal(45f, Threshold(4, 1.5f, 80f)); // 115 g: the table's last rows
    }
}

public class KnightTests
{
    readonly Host host = Scene.Start(); // 10 knights by 2, at x 10 to 19 and y 0 and 1

    /// <summary>
    /// Single throws when no knight, or more than one, stands on the cell.
    /// </summary>
    static Knight At(int x, int y) => Scene.Field.knights.Single(k => k.currentPosition.coords == new Vector2Int(x, y));

    [Fact]
    public void AKnightKeepsItsHeadingAndSteersBackToItAfterFlinching()
    {
        Knight knight = At(19, 1);
        // An unhurt knight's first move goes straight ahead, one row up.
        knight.TakeMove(Scene.Field);
        Assert.Equal(new Vector2Int(19, 2), knight.currentPosition.coords);

        knight.DamageHorse(Vector3.right); // hit from the left: it shies to the right
        knight.TakeMove(Scene.Field);
        // The shy takes it one column to the right, to x 20.
        Assert.Equal(20, knight.currentPosition.coords.x);
        Vector2Int before = knight.currentPosition.coords;
        knight.TakeMove(Scene.Field); // up-right, up or right
        Vector2Int step = new Vector2Int(knight.currentPosition.coords.x - before.x, knight.currentPosition.coords.y - before.y);
        Assert.True(step.x >= 0 && step.y >= 0 && step != new Vector2Int(0, 0));
        for (int i = 0; i < 2; i++) // straight on again: every choice goes up
        {
            int y = knight.currentPosition.coords.y;
            knight.TakeMove(Scene.Field);
            Assert.Equal(y + 1, knight.currentPosition.coords.y);
        }
    }

    [Fact]
    public void AHitJustLeftOfAheadTurnsTheHorseStraightOn()
    {
        Knight knight = At(19, 1);
        var steps = new HashSet<Vector2Int>();
        for (int i = 0; i < 40; i++) // a wounded horse picks ahead, up-left or up-right at random
        {
            knight.DamageHorse(new Vector3(-0.1f, 0, 1));
            knight.TakeMove(Scene.Field);
            steps.Add(knight.currentPosition.coords);
            // Each try starts again from (19, 1), so every step lands on row 2 beside the start.
            knight.ResetSimulation();
        }
        Assert.Equal(new[] { 18, 19, 20 }, steps.Select(c => c.x).OrderBy(x => x));
        Assert.All(steps, c => Assert.Equal(2, c.y));
    }

    [Fact]
    public void AnUnwoundedHorseBlockedAheadTurnsEitherWay()
    {
        Knight knight = At(19, 1);
        Scene.Field.tryGetCell(new Vector2Int(19, 2), out Cell ahead);
        var turns = new HashSet<int>();
        for (int i = 0; i < 20; i++)
        {
            // Straight ahead is blocked on every try, and over 20 tries both turns show up.
            ahead.SetKnight(At(19, 0));
            knight.TakeMove(Scene.Field);
            turns.Add(knight.currentPosition.coords.x);
            knight.ResetSimulation();
        }
        Assert.Equal(new[] { 18, 20 }, turns.OrderBy(x => x));
    }

    [Fact]
    public void HorseWoundsSlowAndThenUnhorseTheKnightWhoGoesOnFoot()
    {
        Knight knight = At(10, 0);
        Cell cell = knight.currentPosition;
        knight.DamageHorse(Vector3.forward);
        // One horse wound leaves the knight mounted and at full speed.
        Assert.Equal((true, true, 1, knight.maxSpeed), (knight.IsAlive(), knight.horse, knight.horseInjuries, knight.speed));

        knight.DamageHorse(Vector3.forward);
        // A second wound unhorses the knight, counts one knight injury and sets the speed to half
        // the maximum less 1; a maximum of 10 gives 4. The knight keeps its cell, and its tile
        // still shows it.
        Assert.Equal((true, false, 1, knight.maxSpeed / 2f - 1), (knight.IsAlive(), knight.horse, knight.knightInjuries, knight.speed));
        Assert.Same(knight, cell.knight);
        Assert.True(host.Find<Field3D>("Field").tiles[10, 0].knightContainer.activeSelf);
    }

    [Fact]
    public void PuncturedArmourWoundsTheKnightAndThreeWoundsKillIt()
    {
        Knight knight = At(11, 0);
        Cell cell = knight.currentPosition;
        ArmourPiece helmet = host.Find<ArmourPiece>("Knight/helmet"); // 1.5 mm: no stop for a steep arrow
        helmet.thickness = 2f;
        // The 2 mm helmet stops a 50 m/s hit at 0°.
        knight.RegisterHit(helmet, 50f, 0f, Vector3.back); // too thick for 50 m/s
        Assert.Equal(0, knight.knightInjuries);

        helmet.thickness = 1.5f;
        for (int wound = 1; wound <= 3; wound++)
        {
            Assert.True(knight.IsAlive());
            // At 1.5 mm each hit wounds, and the third kills.
            knight.RegisterHit(helmet, 50f, 0f, Vector3.back);
            Assert.Equal(wound, knight.knightInjuries);
        }
        Assert.Equal((false, 0), (knight.IsAlive(), knight.horseInjuries));
        // The dead knight leaves its cell empty with a body on it, and its horse wound count stays
        // 0.
        Assert.True(cell.IsEmpty() && cell.body);
    }

    [Fact]
    public void ARestartPutsEveryKnightBackOnItsStartCell()
    {
        At(19, 1).TakeMove(Scene.Field);
        At(19, 0).TakeMove(Scene.Field); // onto the start cell of the knight reset before it
        host.Do("Simulation Manager.RestartSimulation");
        // Each knight ends back on its own start cell, even though one stood on another's start
        // cell at the restart.
        Assert.All(Scene.Field.knights, k => Assert.Same(k, k.startPosition.knight));
    }
}

public class ArcherSettingsTests
{
    public ArcherSettingsTests() => EngineLoop.Clear();

    [Fact]
    public void APenaltyAppliesFromItsThresholdOn()
    {
        // Below the threshold of 300 the modifiers stay (1, 0). At 100 over it they become (2.1,
        // 1.5).
        var penalty = new AimPenalty(300f, 2f, 0.5f, 0.01f, 0.001f);
        float[] mods = { 1f, 0f };
        penalty.CalculatePenalty(299f, mods);
        Assert.Equal(new[] { 1f, 0f }, mods);
        penalty.CalculatePenalty(400f, mods);
        Assert.Equal(2.1f, mods[0], 4);
        Assert.Equal(1.5f, mods[1], 4);

        var settings = new ArcherSettings { baseError = 0.5f, xErrorMod = 2f, distancePenaltyX = new AimPenalty(300f, 2f, 0.5f, 0f, 0f) };
        // Below 300, x differs from y only by xErrorMod 2. At 400, only x rises, from 1 to 3,
        // while y stays 0.5.
        Assert.Equal(new Vector2(1f, 0.5f), settings.ApplyPenalties(100f, 10f, new Vector2(1f, 1f)));
        Assert.Equal(new Vector2(3f, 0.5f), settings.ApplyPenalties(400f, 10f, new Vector2(1f, 1f)));
    }

    [Fact]
    public void EverySelectedDrawWeightIsHandedOut()
    {
        Randomizer.SetSeed(1);
        var settings = new ArcherSettings { drawWeightIndex = new List<int> { 4, 5 } };
        // With seed 1, 40 picks show both chosen indices, 4 and 5, coming out as 140 and 150.
        var weights = Enumerable.Range(0, 40).Select(i => settings.PickBow().drawWeight).Distinct().OrderBy(w => w);
        Assert.Equal(new[] { 140, 150 }, weights);
    }
}

public class TargetSelectorTests
{
    readonly Host host = Scene.Start(); // knights' targets at x 20 to 38 (2 m apart), z 0 and 3, 1.25 m up
    readonly ArcherSettings settings = SimulationSettings.Instance.archerFormationSettings;

    static List<Knight> Picks(Vector3 archer, int draws)
    {
        Transform shooter = new GameObject("Shooter").transform;
        shooter.position = archer;
        var picks = new List<Knight>();
        for (int i = 0; i < draws; i++)
        {
            // A failed TrySelect adds nothing, so the list can be shorter than the number of
            // draws.
            if (TargetSelector.TrySelect(shooter, Scene.Field.knights, out Knight knight)) picks.Add(knight);
        }
        return picks;
    }

    static Vector2Int Cell(Knight knight) => knight.currentPosition.coords;

    [Fact]
    public void OnlyKnightsInRangeAreTargetedAndEachOfThemCanBe()
    {
        settings.maxRange = 50f;
        // From z 100, every knight at z 0 to 3 is at least 97 m away, past the 50 m range.
        Assert.Empty(Picks(new Vector3(29, 1.25f, 100), 5));

        Randomizer.SetSeed(2);
        // From (18, 1.25, 1.5), the x 20 knights are √(2² + 1.5²) = 2.5 m away and the x 22 ones
        // about 4.27 m. So only the two x 20 knights, on cells (10, 0) and (10, 1), fall within 3
        // m.
        settings.maxRange = 3f; // two knights within reach
        var picks = Picks(new Vector3(18, 1.25f, 1.5f), 30).Select(Cell).Distinct().OrderBy(c => c.y);
        Assert.Equal(new[] { new Vector2Int(10, 0), new Vector2Int(10, 1) }, picks);
    }

    [Fact]
    public void ModifiersKeepTheBestTenthOfTheKnights()
    {
        Randomizer.SetSeed(2);
        // From x 10, the two x 20 knights are nearest, at about 10.11 m, and the best tenth of 20
        // knights is those two.
        settings.distanceMod = 1f; // the nearest are best
        var picks = Picks(new Vector3(10, 1.25f, 1.5f), 30).Select(Cell).Distinct().OrderBy(c => c.y);
        Assert.Equal(new[] { new Vector2Int(10, 0), new Vector2Int(10, 1) }, picks);
    }
}

public class FieldSettingsTests
{
    public FieldSettingsTests() => EngineLoop.Clear();

    [Fact]
    public void DimensionsFollowTheFormationAndTheScrumTilesTheCellLength()
    {
        var settings = new FieldSettings { knightFormationWidth = 6, knightFormationDepth = 3, padding = 2 };
        settings.SetScrumDistance(30f);
        // Width is 6 + 2 × 2 = 10, and the length of 13 is 3 rows plus 10 scrum tiles.
        Assert.Equal((10, 13), settings.GetFieldDimensions());
        settings.UpdateCellLength(4f);
        // 30 m over 4 m cells is 7.5, kept as 8 tiles, so the length drops to 8 + 3 = 11.
        Assert.Equal(8, settings.scrumDistanceTiles);
        Assert.Equal((10, 11), settings.GetFieldDimensions());
    }

    [Fact]
    public void LoadReadsWhatSaveSettingsWrites()
    {
        // A new folder under the temp path for each run keeps this save apart from all others.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "fire-tests", System.Guid.NewGuid().ToString("N"));
        SimulationSettings simulation = SimulationSettings.Instance;
        simulation.fieldSettings.knightFormationWidth = 7;
        simulation.fieldSettings.UpdateCellLength(5f);
        simulation.SaveSettings();

        FieldSettings loaded = FieldSettings.Load(simulation.saveDirectory);
        Assert.Equal((7, 5f, 6), (loaded.knightFormationWidth, loaded.cellLength, loaded.scrumDistanceTiles));
    }
}

public class ResultTests
{
    [Fact]
    public void AResultIsSavedAndReadBack()
    {
        Host host = Scene.Start();
        Field field = Scene.Field;
        field.knights[3].DamageHorse(Vector3.forward);
        field.knights[4].DamageKnight();
        // Saving writes Run_1.dat in the batch folder and counts one completed trial.
        Result.Save(field);

        string run = Path.Combine(Scene.Batch(), "Run_1.dat");
        var read = new Result(run).knightData;
        // Rows read back in knight order, each with the same wounds, life and end cell.
        Assert.Equal(field.knights.Select(k => (k.horseInjuries, k.knightInjuries, k.IsAlive(), k.currentPosition.coords.x, k.currentPosition.coords.y)),
            read.Select(k => (k.horseInjuries, k.knightInjuries, k.alive, k.endPosition.Item1, k.endPosition.Item2)));
        Assert.Equal(1, SimulationSettings.Instance.trialsCompleted);
    }

    [Fact]
    public void ADeadKnightOnAnAlreadyPaintedCellIsNotCountedAsSurviving()
    {
        Host host = Scene.Start();
        Field field = Scene.Field;
        // Three wounds kill knight 1, which is then moved onto knight 0's cell.
        field.knights[1].DamageKnight(); field.knights[1].DamageKnight(); field.knights[1].DamageKnight();
        field.knights[1].currentPosition = field.knights[0].currentPosition;
        Result.Save(field);
        host.Do("Main Menu.ActivateResultsMenu");
        // Only the dead knight is left out, though its cell was already painted for knight 0, so
        // 19 of 20 survive.
        Assert.EndsWith("Surviving Knights: 19/20", host.Find<ResultDisplay>("Results").resultLabel.text);
    }
}

public class MenuTests
{
    [Fact]
    public void MainMenuIgnoresABadEntryAndRaisesRepetitionsToOne()
    {
        Host host = Scene.Start();
        // Text that doesn't parse leaves padding at 10 and cell width at 2. 0 repetitions are
        // raised to 1 and written back to the input.
        host.Do("Main Menu.ValidatePadding abc", "Main Menu.ValidateCellWidth x", "Main Menu.ValidateRepetitions 0");
        FieldSettings settings = SimulationSettings.Instance.fieldSettings;
        Assert.Equal((10, 2f), (settings.padding, settings.cellWidth));
        Assert.Equal(1, SimulationSettings.Instance.trialsScheduled);
        Assert.Equal("1", host.Find<TMPro.TMP_InputField>("Main Menu/repetitions").text);
    }

    [Fact]
    public void AFieldEmptiedFromTheExampleIsSkipped()
    {
        Host host = Scene.Start();
        host.Do("Settings/xInput.text 6", "Settings/xInput.text \"\"", "Settings.ApplySettings");
        // Emptying a field after filling it skips it, so the width stays 10.
        Assert.Equal(10, SimulationSettings.Instance.fieldSettings.knightFormationWidth);
    }
}

public class TrialTests
{
    readonly Host host = Scene.Start();

    // 8 knights by 3, the default formation and its mirror shooting every second
    void Arm(params string[] archerSettings)
    {
        // Seed 1 fixes the random draws. The wait lets the 8 by 3 field of 24 knights rebuild
        // before the archer settings and placement.
        Randomizer.SetSeed(1);
        host.Do("Main Menu.ValidateFormationWidth 8", "Main Menu.ValidateFormationDepth 3", "wait 0.02");
        host.Do(archerSettings);
        host.PlaceArchers();
    }

    Archer[] Archers() => host.Find<Field3D>("Field").archerFormations.SelectMany(f => f.GetComponentsInChildren<Archer>()).ToArray();

    [Fact]
    public void ARestartClearsTheArchersCounts()
    {
        Arm();
        host.Simulate(1);
        host.Do("Simulation Manager.RestartSimulation");
        // Restarting after a trial resets each archer's fired count to 0.
        Assert.All(Archers(), a => Assert.Equal(0, a.arrowsFired));
    }

    [Fact]
    public void ABatchStartedAfterTheResultsRunsOnAFreshField()
    {
        Arm();
        host.Simulate(1);
        host.Do("Main Menu.ActivateResultsMenu", "Results.SetMainMenu");
        // Leaving the results for the main menu brings all 24 knights back alive.
        Assert.Equal(24, Scene.Field.alive);
        host.Do("Simulation Manager.BeginSimulation", "wait 0.5");
        // Half a second into a new batch no trial has completed, so the count restarted from 0.
        Assert.Equal(0, SimulationSettings.Instance.trialsCompleted);
    }

    [Fact]
    public void AnArcherStopsAtMaxArrows()
    {
        Arm("Main Menu.ActivateArcherSettings", "wait 0.02", "Archer Settings/maxArrows.text 1", "Archer Settings.OnApplyButtonPressed",
            "Archer Settings.ReturnToMainMenu", "wait 0.02");
        host.Simulate(1);
        // With maxArrows 1, no archer fires more than once in a trial.
        Assert.All(Archers(), a => Assert.InRange(a.arrowsFired, 0, 1));
    }
}
