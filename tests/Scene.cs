using System;
using System.IO;
using UnityEngine;

/// <summary>The example's scenes, as its user drives them.</summary>
static class Scene
{
    /// <summary>A new host on a data folder of its own, after its first frame.</summary>
    public static Host Start()
    {
        // A fresh GUID folder keeps hosts from sharing saved data.
        var host = new Host(Path.Combine(Path.GetTempPath(), "fire-tests", Guid.NewGuid().ToString("N")));
        host.Wait(Host.FrameTime);
        return host;
    }

    public static void Do(this Host host, params string[] lines)
    {
        foreach (string line in lines) host.Execute(line);
    }

    public static Field Field => SimulationSettings.Instance.GetField();

    /// <summary>Places the default formation (3 rows of 10) and its mirror, archers shooting every second.</summary>
    public static void PlaceArchers(this Host host) => host.Do(
        "Main Menu.ActivateArcherSettings", "wait 0.02",
        "Archer Settings/averageFiringSpeed.text 1", "Archer Settings.OnApplyButtonPressed",
        "Archer Settings.OnArcherPlacementPressed", "wait 0.02",
        "Archer Placement.OnMirrorToggle true", "wait 0.02",
        "Archer Placement.PlaceFormation", "Archer Placement.OnBackButtonPressed",
        "Archer Settings.ReturnToMainMenu", "wait 0.02");

    /// <summary>Runs the scheduled trials to their end.</summary>
    public static void Simulate(this Host host, int repetitions)
    {
        host.Do("Main Menu.ValidateRepetitions " + repetitions, "Simulation Manager.BeginSimulation");
        // Polls at most 200 times at half a second, so it gives up after 100 seconds of waiting
        // without failing, even if fewer trials finished.
        for (int i = 0; i < 200 && SimulationSettings.Instance.trialsCompleted < repetitions; i++) host.Wait(0.5f);
    }

    /// <summary>
    /// Passes when the two points lie within 0.001 units of each other.
    /// </summary>
    public static void Near(Vector3 expected, Vector3 actual) =>
        Xunit.Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");

    /// <summary>
    /// Assumes one batch folder: throws when there is none, and with several the returned order is
    /// not guaranteed.
    /// </summary>
    public static string Batch() => Directory.GetDirectories(Application.persistentDataPath)[0];
}
