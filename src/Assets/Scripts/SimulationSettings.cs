/*
 * Holds configuration and run state shared across scenes in one lazily created singleton. The
 * Instance getter builds a GameObject on first access and keeps it through scene loads. Other
 * scripts write field settings, trial counts, display limits and the active Field into it. Reset
 * clears the trial counter and save folder and raises OnReset so listeners rebuild. Saving works
 * in two stages. The first CreateSavePath call of a batch creates a folder and writes the field
 * settings as JSON. Every call then numbers the next run file by incrementing trialsCompleted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class SimulationSettings : MonoBehaviour {
    private static SimulationSettings instance;
    public CellValues displayValues;
    /// <summary>
    /// Compared against trialsCompleted by DoneScheduledTrials; at 0 a batch counts as done as soon
    /// as it starts.
    /// </summary>
    public int trialsScheduled = 0;
    public int trialsCompleted = 0;
    public Transform hitConfirmationTarget;

    int maxDisplayHeight = 400, maxDisplayWidth = 900;
    public FieldSettings fieldSettings = new FieldSettings();
    public ArcherSettings archerFormationSettings = new ArcherSettings();

    public static SimulationSettings Instance { 
        get {
            if (instance == null) {
                instance = new GameObject().AddComponent<SimulationSettings>();
                instance.gameObject.name = "Simulation Settings";
                // Needed because the singleton is created from code and must survive scene loads.
                DontDestroyOnLoad(instance);
            }
            return instance;
        }
    }

    public string saveDirectory = "";
    Field field;

    /// <summary>
    /// Static, so subscribers must remove themselves on destruction.
    /// </summary>
    public static event Action OnReset;
    public delegate void SimulationReset();

    private void Start() {
        trialsCompleted = 0;
        if (displayValues == null) {
            // Uses the static instance's GameObject, which is this object whenever it was created
            // through Instance.
            displayValues = instance.gameObject.AddComponent<CellValues>();
        }
    }

    public void SetDisplayConstraints(int maxWidth, int maxHeight) {
        this.maxDisplayWidth = maxWidth;
        this.maxDisplayHeight = maxHeight;
    }

    /// <summary>
    /// Fits the field's aspect ratio inside the max box by comparing cross-products, which avoids
    /// division. With a 900x400 box and a 300x100 field, 100*900 is not greater than 300*400, so
    /// the result is 900 wide and 900*(100/300)=300 high.
    /// </summary>
    public Vector2 GetDisplayDimensions(int width, int length) {
        float dispWidth, dispHeight;
        if (length * this.maxDisplayWidth > width * this.maxDisplayHeight) {
            dispHeight = this.maxDisplayHeight;
            dispWidth = dispHeight * ((float)width / length);
        } else {
            dispWidth = this.maxDisplayWidth;
            dispHeight = dispWidth * ((float)length / width);
        }
        return new Vector2(dispWidth, dispHeight);
    }

    public void Reset() {
        trialsCompleted = 0;
        // Clearing this makes the next CreateSavePath start a new result folder.
        saveDirectory = "";
        OnReset?.Invoke();
    }

    public bool DoneScheduledTrials()
    {
        return trialsCompleted >= trialsScheduled;
    }

    string CreateSaveDirectory()
    {
        // Includes hundredths of a second, so batches started in different seconds get distinct
        // folder names.
        string folder = DateTime.Now.ToString("yy-MM-dd-HHmmssff");
        // Named depth x width, then the timestamp.
        string dir = String.Format("{0}x{1}_{2}", fieldSettings.knightFormationDepth, fieldSettings.knightFormationWidth, folder);
        dir = Path.Combine(Application.persistentDataPath, dir);
        Directory.CreateDirectory(dir);
        return dir;
    }

    public string CreateSavePath(Field field)
    {
        if (string.IsNullOrEmpty(saveDirectory))
        {
            SaveSettings();
        }

        string path = Application.persistentDataPath;
        // saveDirectory is already a rooted path from CreateSaveDirectory, so Path.Combine keeps
        // it and ignores the persistentDataPath before it.
        string subDir = saveDirectory;
        string saveFile = "Run_{0}.dat";

        // Pre-increment numbers the files from 1: the first save of a batch writes Run_1.dat and
        // sets trialsCompleted to 1.
        return Path.Combine(path, subDir, String.Format(saveFile, ++trialsCompleted));
    }

    public void SaveSettings()
    {
        saveDirectory = CreateSaveDirectory();
        string path = Path.Combine(saveDirectory, "settings.dat");
        File.WriteAllText(path, JsonUtility.ToJson(fieldSettings));
    }

    public void LoadPreviousSettings(string directory)
    {
        string path = Path.Combine(directory, "settings.dat");
        string json = File.ReadAllText(path);

        fieldSettings = JsonUtility.FromJson<FieldSettings>(json);
    }
    
    public float GetTimestep()
    {
        // Cell length divided by horse speed gives the time one cell takes; a cell length of 2 and
        // a speed of 4 give 0.5.
        return fieldSettings.GetCellDimensions().y / fieldSettings.horseSpeed;
    }

    public void SetField(Field field)
    {
        this.field = field;
    }

    public Field GetField()
    {
        return field;
    }
}
