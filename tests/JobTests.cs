/*
 * Runs each user job end to end on a fresh scene from Scene.Start. Host.Do takes command strings
 * of several kinds: an object path with a method and its argument, a path with a field and its
 * value, or a wait, click or scroll step. The asserts read components found with host.Find and the
 * shared SimulationSettings.Instance. A wait follows each command whose effect the test expects
 * only on a later frame. The simulation tests seed Randomizer first, so their random draws repeat.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the program, through the example's scenes and its user's calls.</summary>
public class JobTests
{
    [Fact]
    public void FieldSetupRebuildsTilesAndKnightsOnTheNextFrame()
    {
        Host host = Scene.Start();
        Field3D field3D = host.Find<Field3D>("Field");
        Transform rig = host.Find("Field/Camera Rig").transform;
        Vector3 rigBefore = rig.position;
        host.Do("Main Menu.ValidatePadding 2", "Main Menu.ValidateFormationWidth 4", "Main Menu.ValidateFormationDepth 3",
            "Main Menu.ValidateScrum 12", "Main Menu.UpdateCellLength 0.75", "Main Menu.UpdateCellWidth 0.25");
        // The field rebuilds on the next frame, so without this wait the asserts below would still
        // see the old tiles and knights.
        host.Wait(0.1f);

        Assert.Equal((8, 6), (field3D.width, field3D.length)); // 4 + 2 padding a side; 12 m / 4 m + 3 rows
        // 4 wide by 3 deep gives 12 knights.
        Assert.Equal(12, Scene.Field.knights.Count);
        // Cells are 1 + 0.25 × 4 = 2 m wide and 1 + 0.75 × 4 = 4 m long, so tile (3, 2) sits at x
        // 6, z 8.
        Scene.Near(new Vector3(3 * 2f, 0, 2 * 4f), field3D.tiles[3, 2].transform.localPosition); // the scroller runs from 1 to 5 m
        Assert.Same(host.Find<CellValues>("Simulation Manager"), SimulationSettings.Instance.displayValues);
        // Padding 2 leaves columns 0 and 1 empty, so the formation starts at column 2.
        Assert.True(field3D.tiles[2, 0].knightContainer.activeSelf);
        Assert.False(field3D.tiles[1, 0].knightContainer.activeSelf);
        Assert.Same(rig, Camera.main.transform.parent);
        Assert.NotEqual(rigBefore, rig.position);
    }

    [Fact]
    public void SettingsPanelAppliesTheFilledFieldsAndSkipsTheEmptyOnes()
    {
        Host host = Scene.Start();
        host.Do("Settings/xInput.text 6", "Settings/yInput.text 3", "Settings/horseSpeedInput.text 12.5",
            "Settings/iterationsInput.text 4", "Settings.ApplySettings", "wait 0.1");

        FieldSettings settings = SimulationSettings.Instance.fieldSettings;
        // Padding and scrum distance keep their starting 10 because their inputs stayed empty.
        Assert.Equal((6, 3, 10, 10, 12.5f), (settings.knightFormationWidth, settings.knightFormationDepth,
            settings.padding, settings.scrumDistanceTiles, settings.horseSpeed));
        Assert.Equal(4, SimulationSettings.Instance.trialsScheduled);
        // 6 by 3 gives 18 knights.
        Assert.Equal(18, Scene.Field.knights.Count);
    }

    [Fact]
    public void KnightArmourIsPickedRecolouredTurnedAndDiscarded()
    {
        Host host = Scene.Start();
        // The click at 960, 540 hits the saddle, which swaps to its highlight material and focuses
        // its input field.
        host.Do("Main Menu.ActivateKnightSettings", "wait 0.1", "click 960 540");
        ArmourPiece saddle = host.Find<ArmourPiece>("Knight/saddle");
        Assert.Same(saddle.hightlightMaterial, saddle.GetComponent<MeshRenderer>().material);
        Assert.True(host.Find<TMP_InputField>("Knight Settings/saddle").isFocused);

        // A thickness passed as the quoted text "2" colours the saddle green, and 0 on arms
        // colours its vambraces red.
        host.Do("Knight/saddle.SetArmourThickness \"2\"", "Knight/arms.SetArmourThickness 0");
        Assert.Equal(Color.green, saddle.GetComponent<MeshRenderer>().material.color);
        Assert.Equal(Color.red, host.Find<MeshRenderer>("Knight/arms/vambraces").material.color);

        Transform knight = host.Find("Knight").transform, camera = Camera.main.transform;
        Vector3 before = camera.position - knight.position;
        // A scroll step and then a turn keep the camera 5 m from the knight and swing it 30
        // degrees around.
        host.Do("scroll 1", "Knight.RotateLeft");
        Vector3 after = camera.position - knight.position;
        Assert.Equal(5f, after.magnitude, 3);
        Assert.Equal(30f, Vector3.Angle(before, after), 1);

        // Discarding drops the unsaved thickness back to 0 and swaps the panel for the main menu.
        host.Do("Knight Settings.OnDiscardClicked");
        Assert.Equal(0f, saddle.thickness);
        Assert.True(host.Find("Main Menu").activeSelf);
        Assert.False(host.Find("Knight Settings").activeSelf);
    }

    [Fact]
    public void ArcherSettingsAreStoredAndRearmTheArchersAndTheDemoCone()
    {
        Host host = Scene.Start();
        host.PlaceArchers();
        host.Do("Main Menu.ActivateArcherSettings", "wait 0.1");
        // Opening the panel moves the main camera to the shooting range's camera hook.
        Scene.Near(host.Find<DemoField3D>("Shooting Range").cameraHook.position, Camera.main.transform.position);
        Vector3[] cone = host.Find<MeshFilter>("Error Cone").mesh.vertices.ToArray();

        host.Do("Archer Settings/maxArrows.text 40", "Archer Settings/baseError.text 1.5",
            "Archer Settings/bowProperties.OnProjectileMassUpdated 4",
            "Archer Settings/bowProperties/Draw 150.isOn true", "Archer Settings/bowProperties.OnDrawWeightUpdated",
            "Archer Settings/arcPenaltyBox/x_threshold.text 10", "Archer Settings/distanceScroller/inputField.text 0.5",
            "Archer Settings.OnApplyButtonPressed");

        BowPropertySelector bow = host.Find<BowPropertySelector>("Archer Settings/bowProperties");
        // With mass index 4 the first three draw-weight toggles are disabled and the confirm
        // button is enabled.
        Assert.Equal(new[] { false, false, true }, bow.drawWeightToggles.Take(3).Select(t => t.interactable));
        Assert.True(bow.confirmationButton.interactable);
        ArcherSettings settings = SimulationSettings.Instance.archerFormationSettings;
        Assert.Equal((40, 1.5f, 4, 10f, 0.5f), (settings.maxArrows, settings.baseError, settings.projectileMassIndex,
            settings.arcPenaltyX.threshold, settings.distanceMod));
        // The Draw 150 toggle is stored as index 5 in the list of chosen draw weights.
        Assert.Equal(new[] { 5 }, settings.drawWeightIndex);

        Archer placed = host.Find<Field3D>("Field").archerFormations[0].GetComponentsInChildren<Archer>()[0];
        // The archer's bow is a private field, read here by reflection.
        var armed = (Bow)typeof(Archer).GetField("bow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(placed);
        // An archer placed before the change now carries the 150 lb, 115 g pair.
        Assert.Equal((150, 115), (armed.drawWeight, armed.arrowWeight));
        Vector3[] wider = host.Find<MeshFilter>("Error Cone").mesh.vertices;
        Assert.True(Spread(wider) > Spread(cone) * 2);
    }

    // the far ends of the cone's lines around their centre
    static float Spread(Vector3[] vertices)
    {
        // Odd vertices are the far ends. The centre is their mean, and the spread is the largest
        // distance from it. With no vertices the mean is NaN and Max throws
        // InvalidOperationException.
        var ends = vertices.Where((v, i) => i % 2 == 1).ToArray();
        Vector3 centre = ends.Aggregate(Vector3.zero, (a, b) => a + b) / ends.Length;
        return ends.Max(v => (v - centre).magnitude);
    }

    [Fact]
    public void ArcherPlacementAddsTheFormationAndItsMirror()
    {
        Host host = Scene.Start();
        // With 10 m cells and padding 11, the starting width of 10 knights gives 10 + 2 × 11 = 32
        // cells, which is 320 m.
        host.Do("Main Menu.ValidateCellWidth 10", "Main Menu.ValidatePadding 11", "wait 0.1"); // 320 m wide
        host.Do("Main Menu.ActivateArcherPlacement", "wait 0.1", "Archer Placement.UpdateFormationRows 2",
            "Archer Placement.UpdateFormationColumns 3", "Archer Placement.X_ValidateIndicatorPosition 0.25",
            "Archer Placement.XOffset_Update \"2\"", "Archer Placement.OnMirrorToggle true", "wait 0.1");
        float aspect = (float)Screen.width / Screen.height; // the whole width in the horizontal field of view
        // A camera at height h shows the half-width of 160 m when h × tan 30° × aspect = 160.
        Assert.Equal(160f / (Mathf.Tan(30f * Mathf.Deg2Rad) * aspect), Camera.main.transform.position.y, 2);
        host.Do("Main Menu.ValidatePadding 12", "wait 0.1", "Archer Placement.PlaceFormation"); // the previews follow the field

        Field3D field3D = host.Find<Field3D>("Field");
        (Vector3 left, Vector3 right) = field3D.GetScrumLine();
        Assert.Equal(2, field3D.archerFormations.Count);
        // The formation sits a quarter of the way along the scrum line and its mirror a quarter in
        // from the other end, both 5 m forward of the line.
        Scene.Near(Vector3.Lerp(left, right, 0.25f) + Vector3.forward * 5, field3D.archerFormations[0].transform.position);
        Scene.Near(Vector3.Lerp(right, left, 0.25f) + Vector3.forward * 5, field3D.archerFormations[1].transform.position);
        foreach (Formation formation in field3D.archerFormations)
        {
            Archer[] archers = formation.GetComponentsInChildren<Archer>();
            // 2 rows by 3 columns give 6 archers, with neighbours 2 m apart as XOffset "2" set.
            Assert.Equal(6, archers.Length);
            Assert.Equal(2f, (archers[0].transform.position - archers[1].transform.position).magnitude, 3);
            Assert.Same(archers[0].solidMaterial, archers[0].indicator.material);
        }
        Assert.Equal(6, host.Find("Field/Formation").transform.childCount); // a new preview
    }

    [Fact]
    public void SimulationShootsWoundsAndSavesEachScheduledTrial()
    {
        Host host = Scene.Start();
        // Seed 3 fixes the random draws so the counts below repeat.
        Randomizer.SetSeed(3);
        host.PlaceArchers();
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured so the trial reports can be counted, and the finally restores
        // the console even when an assert inside fails.
        Console.SetOut(log);
        try
        {
            host.Do("Simulation Manager.BeginSimulation", "wait 0.6", "Simulation Manager.StopSimulation");
            var positions = Scene.Field.knights.Select(k => k.currentPosition).ToArray();
            host.Wait(1f);
            // After the stop, no knight moves during a further second.
            Assert.Equal(positions, Scene.Field.knights.Select(k => k.currentPosition));
            host.Simulate(2);
        }
        finally { Console.SetOut(console); }

        // Two trials give two Alive lines, and each Arrows Fired count starts with a nonzero
        // digit, as [1-9] requires.
        Assert.Equal(2, Regex.Matches(log.ToString(), "Alive: \\d+").Count);
        Assert.Equal(2, Regex.Matches(log.ToString(), "Arrows Fired: [1-9]").Count);
        string batch = Scene.Batch();
        // The batch folder holds the field settings, which keep the starting width of 10.
        Assert.Equal(10, FieldSettings.Load(batch).knightFormationWidth);
        foreach (string run in new[] { "Run_1.dat", "Run_2.dat" })
        {
            var knights = new Result(Path.Combine(batch, run)).knightData;
            // The starting 10 by 2 knights give 20 rows per run.
            Assert.Equal(20, knights.Count);
            Assert.Contains(knights, k => !k.alive);
            // A knight is alive exactly while it has fewer than 3 injuries.
            Assert.All(knights, k => Assert.Equal(k.alive, k.knightInjuries < 3));
        }
    }

    [Fact]
    public void ResultsShowEachTrialAndTheHeatmaps()
    {
        Host host = Scene.Start();
        host.Do("Main Menu.ActivateResultsMenu");
        ResultDisplay results = host.Find<ResultDisplay>("Results");
        // With no saved trial yet, the dropdown and its button stay disabled.
        Assert.False(results.resultsDropdown.interactable || results.resultsButton.interactable);
        host.Do("Results.SetMainMenu");

        Randomizer.SetSeed(5);
        host.PlaceArchers();
        host.Simulate(2);
        host.Do("Main Menu.ActivateResultsMenu", "wait 0.1");
        Assert.True(results.resultsDropdown.interactable && results.resultsButton.interactable);
        Assert.Matches("^Simulation 1/2<br>Surviving Knights: \\d+/20$", results.resultLabel.text);
        // The 30 by 12 field is scaled by 100 / 12 to fit the height, so its width is 30 × 100 /
        // 12 = 250.
        Assert.Equal(new Vector2(250, 100), results.display.rectTransform.sizeDelta); // 30 by 12 within 300 by 100
        host.Do("Results.next");
        Assert.StartsWith("Simulation 2/2", results.resultLabel.text);

        host.Do("Results.DisplayDeadHeatmap");
        Assert.Equal("Heatmap<br>Dead", results.resultLabel.text);
        Assert.True(results.heatmapGradient.gameObject.activeSelf);
        var pixels = (Texture2D)results.display.texture;
        var dead = Directory.GetFiles(Scene.Batch(), "Run_*").SelectMany(f => new Result(f).knightData).Where(k => !k.alive).ToArray();
        Assert.NotEmpty(dead);
        // Every dead knight's end cell is painted a colour other than blue.
        foreach (var knight in dead) Assert.NotEqual(Color.blue, pixels.GetPixel(knight.endPosition.Item1, knight.endPosition.Item2));
        Assert.Equal(Color.blue, pixels.GetPixel(0, 0)); // padding: nobody ended there

        host.Do("Results.SetMainMenu");
        Assert.True(host.Find("Main Menu").activeSelf);
    }

    [Fact]
    public void ExitQuitsTheProgram()
    {
        Host host = Scene.Start();
        host.Do("Main Menu.ExitProgram");
        // Exiting sets the host's quit flag, which ends Program's read loop.
        Assert.True(host.quit);
    }
}
