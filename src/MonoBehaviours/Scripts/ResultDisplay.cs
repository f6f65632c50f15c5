/*
 * Browses saved simulation runs. Each subdirectory of the persistent data path holds one run set,
 * with a settings.dat and result files whose names start with R. Setup loads both, draws one
 * result at a time onto a texture with one pixel per tile, and precomputes three heatmaps of final
 * positions across all results. The page buttons step through results, the heatmap buttons toggle
 * a heatmap view with its colour scale, and SetMainMenu hands control back to the menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class ResultDisplay : MonoBehaviour
{   
    public GameObject mainMenu;
    public RawImage display;
    public RawImage heatmapGradient;
    
    public TMP_Text resultLabel;
    public TMP_Text distanceZero;
    private List<TMP_Text> distanceLabels = new List<TMP_Text>();

    Texture2D displayImage;
    FieldSettings settings;
    

    List<Result> results = new List<Result>();
    int resultIndex;

    int[,,] heatmaps; // Order: All[i], Alive[i], Dead[i]    
    int width;
    int length;
    int totalKnights;

    public string resultDirectory;

    CellValues cellValues;

    /// <summary>
    /// Colour stops of the heatmap scale, from lowest to highest count. GenerateHSV must convert
    /// them before any gradient lookup.
    /// </summary>
    public List<Color> gradientColors;
    private List<Vector3> HSVs; // Colors in HSV format

    public TMP_Text gradientLabelZero;
    public TMP_Text gradientLabelMax;
    private List<TMP_Text> gradientLabels = new List<TMP_Text>();


    /// <summary>
    /// Holds -1 when no heatmap is shown, otherwise the third index into heatmaps that is on
    /// screen.
    /// </summary>
    int currentHeatmap;


    public Button resultsButton;
    public TMP_Dropdown resultsDropdown;
    string[] directories;

    void Start()
    {
        cellValues = SimulationSettings.Instance.displayValues;
        currentHeatmap = -1;
    }

    public void Setup(string directory)
    {
        // Read again here because Setup can run from OnEnable, which Unity calls before Start.
        cellValues = SimulationSettings.Instance.displayValues;
        currentHeatmap = -1;
        resultDirectory = directory;
        // Order matters here. Settings supply width and length for the texture and heatmap arrays.
        // Results must be loaded before the heatmaps and gradient labels use their count.
        // GenerateHSV has to run before SetupHeatmapGradient samples colours.
        LoadSettings();
        LoadResults();
        resultIndex = 0;
        SetupResultDisplay();
        GenerateHeatmaps();
        GenerateHSV();
        SetupHeatmapGradient();
        DisplayResult();
    }

    private void OnEnable()
    {
        PopulateHistoryDropdown();
        // Opens the first listed run set automatically. With none, the controls stay disabled and
        // nothing is loaded.
        if (directories.Length > 0)
        {
            Setup(directories[0]);
        }
    }

    public void PopulateHistoryDropdown() {
        string simulationFolder = Path.Combine(Application.persistentDataPath);
        directories = Directory.GetDirectories(simulationFolder);
        resultsDropdown.ClearOptions();

        if (directories.Length == 0) {
            resultsDropdown.interactable = false;
            resultsButton.interactable = false;
            return;
        }

        List<string> options = new List<string>();

        foreach (string directory in directories) {
            // Only the last path segment is shown, prefixed by its position, so the dropdown index
            // matches the directories array read by GetResultDirectory.
            string[] name = directory.Split(Path.DirectorySeparatorChar, StringSplitOptions.None);
            string label = string.Format("{0}: {1}", options.Count, name[name.Length - 1]);
            options.Add(label);
        }

        resultsDropdown.AddOptions(options);
        resultsDropdown.interactable = true;
        resultsButton.interactable = true;
    }

    public string GetResultDirectory() {
        int index = resultsDropdown.value;
        return directories[index];
    }

    public void OnLoadResultPressed() {
        Setup(GetResultDirectory());
    }

    public void LoadSettings()
    {
        settings = FieldSettings.Load(resultDirectory);
        (width, length) = settings.GetFieldDimensions();
        totalKnights = settings.GetTotalKnights();
    }

    public void LoadResults()
    {
        results.Clear();
        // Every file starting with R is taken as a serialized Result and deserialized straight
        // into the list.
        string[] names = Directory.GetFiles(resultDirectory, "R*");
        FileStream fs;
        BinaryFormatter formatter = new BinaryFormatter();
        foreach (string name in names)
        {
            using (fs = File.OpenRead(name))
            {
                results.Add((Result)formatter.Deserialize(fs));
            }
        }
    }

    void SetupResultDisplay()
    {
        // Point filtering keeps tiles as hard-edged blocks when the image is scaled up to the size
        // SimulationSettings gives.
        displayImage = new Texture2D(width, length, TextureFormat.RGB24, 3, true);
        displayImage.filterMode = FilterMode.Point;
        ClearDisplay();
        display.texture = displayImage;
        display.rectTransform.sizeDelta = SimulationSettings.Instance.GetDisplayDimensions(width, length);
        UpdateDistanceLabels();
    }

    // Only reason to not use an array is very slight encapsulation of distanceLabels in ResultDisplay.
    void SetupDistanceLabels()
    {
        for (int i = 0; i<5; i++)
        {
            TMP_Text distanceLabel = Instantiate(distanceZero, distanceZero.transform.parent);
            distanceLabels.Add(distanceLabel);
        }
    }

    void UpdateDistanceLabels()
    {
        // Labels are cloned once and reused by later Setup calls.
        if (distanceLabels.Count==0)
        {
            SetupDistanceLabels();
        }

        // Pixel height of the scrum gap is the display height times the gap's share of the field
        // length: 10 scrum tiles of 12 on a 240-pixel display gives 200 pixels.
        float length = display.rectTransform.sizeDelta.y * ((float)settings.scrumDistanceTiles/this.length);
        Vector2 topPosition = new Vector2(display.rectTransform.sizeDelta.x/2 + 5, display.rectTransform.sizeDelta.y/2);
        Vector2 bottomPosition = topPosition + Vector2.down * length;
        distanceZero.rectTransform.anchoredPosition = topPosition;
        distanceZero.text = "- 0";

        for (int i = 0; i < 5; i++)
	    {   
		    TMP_Text distanceLabel = distanceLabels[i];
	        distanceLabel.rectTransform.anchoredPosition = Vector2.Lerp(topPosition, bottomPosition, 0.2f*(i+1));
            // Labels sit at 20 to 100 percent of that gap and show the distance in tiles, so 10
            // tiles gives - 2, - 4, up to - 10.
            distanceLabel.text = string.Format("- {0:F0}", 0.2*(i+1)*settings.scrumDistanceTiles);
        }
    }

    void SetupHeatmapGradient()
    {
        int heatmapHeight = 20; // Tiles
        int heatmapWidth = 4; // Tiles

        Texture2D gradientTexture = new Texture2D(heatmapWidth, heatmapHeight, TextureFormat.RGB24, 3, true);
        gradientTexture.filterMode = FilterMode.Point;

        for (int i = 0; i < heatmapHeight; i++)
        {
            // Row i samples i/20, so the rows run from 0 to 0.95 along the scale.
            Color color = GetGradientColor((float)i/heatmapHeight);
            for (int j = 0; j < heatmapWidth; j++)
            {
                gradientTexture.SetPixel(j, i, color);
            }
        }

        gradientTexture.Apply();
        heatmapGradient.texture = gradientTexture;

        // Set anchored position to the far left
        float x = -display.rectTransform.sizeDelta.x / 2 - 50;
        float y = display.rectTransform.sizeDelta.y / 2 - heatmapGradient.rectTransform.sizeDelta.y/2;
        heatmapGradient.rectTransform.anchoredPosition = new Vector2(x, y);

        UpdateGradientLabels();
        
        heatmapGradient.gameObject.SetActive(false);
    }

    void SetupGradientLabels() {
        float max = results.Count / 4f;
        gradientLabelZero.text = "   0 -";
        gradientLabelMax.text = string.Format("> {0:F2} -", max);

        for (int i = 0; i < 4; i++) {
            TMP_Text gradientLabel = Instantiate(gradientLabelZero, gradientLabelZero.transform.parent);
            gradientLabels.Add(gradientLabel);
        }
    }

    void UpdateGradientLabels() {
        if (gradientLabels.Count == 0){
            SetupGradientLabels();
        }

        // The scale tops out at a quarter of the result count, matching GetGradientColor(int). For
        // example, 20 results give a max of 5 and intermediate labels of 1.00 to 4.00.
        float max = results.Count / 4f;
        gradientLabelZero.text = "   0 -";
        gradientLabelMax.text = string.Format("> {0:F2} -", max);

        for (int i = 0; i < 4; i++) {
            float j = 0.2f * (i+1);
            TMP_Text gradientLabel = gradientLabels[i];
            // Spaced at 0.2, 0.4, 0.6 and 0.8 of the way between the zero and max labels.
            gradientLabel.transform.position = Vector3.Lerp(gradientLabelZero.transform.position, gradientLabelMax.transform.position, j);
            float value = max * j;
            gradientLabel.text = string.Format("{0:F2} -", value);
        }
    }

    public void ClearDisplay()
    {
        Color fill = SimulationSettings.Instance.displayValues.empty;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < length; j++)
            {
                displayImage.SetPixel(i, j, fill);
            }
        }
        displayImage.Apply();
    }

    public void DisplayResult()
    {
        ClearDisplay();
        var result = results[resultIndex];
        Color cellColor;
        // Starts at the full count and drops once for each dead knight, including dead knights
        // hidden under another knight.
        int aliveCounter = result.knightData.Count;
        foreach (Result.KnightValues k in result.knightData)
        {
            var (x, y) = k.endPosition;
            // Only the first knight to end on a cell colours it. Later knights on the same cell
            // are skipped but still counted if dead.
            if (displayImage.GetPixel(x, y) != cellValues.empty)
            {
                if (!k.alive)
                {
                    aliveCounter--;
                }
                continue;
            }
            else if (!k.alive)
            {
                // Colour priority is dead first, then mounted knights split by whether the horse
                // was injured, then knights on foot.
                cellColor = cellValues.dead;
                aliveCounter--;
            }
            else if(k.horse)
            {
                if(k.horseInjuries == 0)
                {
                    cellColor = cellValues.unharmed;
                }
                else
                {
                    cellColor = cellValues.injured;
                }
            }
            else{
                cellColor = cellValues.onFoot;
            }
            displayImage.SetPixel(x, y, cellColor);
        }
        displayImage.Apply();
        resultLabel.text = $"Simulation {resultIndex+1}/{results.Count}<br>Surviving Knights: {aliveCounter}/{result.knightData.Count}";
    }    

    void FlipPage(int increment)
    {
        // Paging always leaves heatmap mode, so the next heatmap button press shows a heatmap
        // instead of toggling it off.
        if (currentHeatmap != -1)
        {
            LeaveHeatmap();
        }
        int newIndex = resultIndex + increment;
        if (0 <= newIndex && newIndex < results.Count)
        {
            resultIndex = newIndex;
            DisplayResult();
        }
    }

    public void next()
    {
        FlipPage(1);
    }

    public void previous()
    {
        FlipPage(-1);
    }

    void GenerateHeatmaps()
    {
        // Counts per cell across all loaded results. Every endPosition must lie inside width by
        // length, or the indexing throws.
        heatmaps = new int[width,length,3];
        int x,y;
        foreach(Result r in results)
        {
            foreach (Result.KnightValues k in r.knightData)
            {
                (x, y) = k.endPosition;
                heatmaps[x,y,0]++;
                if(k.alive)
                {
                    heatmaps[x,y,1]++;
                }
                else
                {
                    heatmaps[x,y,2]++;
                }
            }
        }
    }

    void GenerateHSV()
    {
        HSVs = new List<Vector3>();
        float h,s,v;
        foreach (Color color in gradientColors)
    	{
            Color.RGBToHSV(color, out h, out s, out v);
            HSVs.Add(new Vector3(h,s,v));
        }
        
    }

    Color GetGradientColor(float value)
    {
        int sectionCount = gradientColors.Count - 1;
        // Scales the value onto the stops and clamps it. With 3 colours, 0.4 becomes 0.8, a lerp
        // 80% of the way from stop 0 to stop 1. A value of 1.0 or more becomes 2 and uses stop 2
        // alone.
        value = Mathf.Clamp(value * sectionCount, 0f, sectionCount);
        

        Vector3 colorVec3;
        int lowerBounds = Mathf.FloorToInt(value);
        // At the last stop the upper bound equals the lower one, so the index stays in range.
        int upperBounds = lowerBounds < sectionCount ? lowerBounds + 1 : lowerBounds;

        value -= lowerBounds;

        // Interpolates hue, saturation and value separately, so colours blend through HSV space
        // rather than RGB.
        colorVec3 = Vector3.Lerp(HSVs[lowerBounds], HSVs[upperBounds], value);

        return Color.HSVToRGB(colorVec3.x, colorVec3.y, colorVec3.z);
    }

    Color GetGradientColor(int value)
    {   
        // Maps a count onto 0..1 with a quarter of the result count as the top: with 20 results, a
        // count of 5 gives 1.0, 2 gives 0.4, and higher counts clamp.
        return GetGradientColor(value * 4f / results.Count);
    }

    void DisplayHeatmap(int index)
    {
        // Pressing the same heatmap button again toggles back to the current result.
        if (currentHeatmap == index)
        {
            LeaveHeatmap();
            DisplayResult();
            return;
        }

        currentHeatmap = index;
        
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < length; j++)
            {
                Color color = GetGradientColor(heatmaps[i,j,index]);
                displayImage.SetPixel(i, j, color);
            }
        }
        
        displayImage.Apply();
        heatmapGradient.gameObject.SetActive(true);
    }

    void LeaveHeatmap()
    {
        currentHeatmap = -1;
        heatmapGradient.gameObject.SetActive(false);
    }

    public void DisplayAllHeatmap()
    {
        resultLabel.text = "Heatmap<br>Final Positions";
        DisplayHeatmap(0);
    }

    public void DisplayAliveHeatmap()
    {
        resultLabel.text = "Heatmap<br>Alive";
        DisplayHeatmap(1);
    }

    public void DisplayDeadHeatmap()
    {
        resultLabel.text = "Heatmap<br>Dead";
        DisplayHeatmap(2);
    }

    public void SetMainMenu()
    {
        mainMenu.SetActive(true);
        // Hides this screen. OnEnable repopulates the dropdown and reloads the first run when it
        // is shown again.
        gameObject.SetActive(false);
    }

    
}
