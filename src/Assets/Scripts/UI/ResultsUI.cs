/*
 * Lists the saved run folders under the app's persistent data path in a dropdown and loads result
 * files from the chosen folder. OnEnable rebuilds the dropdown first, then reads every file whose
 * name starts with R in resultDirectory. Each file is binary-deserialized into a Result.
 * GetResultDirectory maps the dropdown selection back to a folder path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using TMPro;
using System.Runtime.Serialization.Formatters.Binary;

public class ResultsUI : MonoBehaviour
{
    public FieldSettings settings;
    public Button resultsButton;
    public TMP_Dropdown resultsDropdown;
    public string resultDirectory;
    List<Result> results = new List<Result>();
    /// <summary>
    /// Kept in the same order as the dropdown options, so an option's index is also its index here.
    /// </summary>
    string[] directories;

    private void OnEnable()
    {
        PopulateHistoryDropdown();
        GetSettings();
        GetResults();
    }

    public void GetResults()
    {
        // Cleared first so that calling this again replaces the list rather than appending to it.
        results.Clear();

        // The R prefix matches the Run_N.dat files and skips settings.dat.
        string[] resultFiles = Directory.GetFiles(resultDirectory, "R*");
        FileStream resultFile;
        BinaryFormatter formatter = new BinaryFormatter();
        foreach (string file in resultFiles)
        {
            // The using block closes each file before the next one is opened.
            using (resultFile = File.OpenRead(file))
            {
                results.Add((Result) formatter.Deserialize(resultFile));
            }
        }
    }

    public void GetSettings()
    {
    }

    public void PopulateHistoryDropdown()
    {
        string path = Path.Combine(Application.persistentDataPath);
        directories = Directory.GetDirectories(path);

        resultsDropdown.ClearOptions();
        // With no saved folders, both controls are disabled so nothing can be picked.
        if(directories.Length == 0)
        {
            resultsDropdown.interactable = false;
            resultsButton.interactable = false;
            return;
        }

        List<string> formattedOptions = new List<string>();
        foreach(string fileName in directories)
        {
            string[] formatName = fileName.Split(Path.DirectorySeparatorChar);
            // Labels pair the option index with the folder's last path segment, for example "0: "
            // followed by the folder name.
            string optionName = String.Format("{0}: {1}", formattedOptions.Count, formatName[formatName.Length - 1]);
            formattedOptions.Add(optionName);
        }

        resultsDropdown.AddOptions(formattedOptions);
        resultsDropdown.interactable = true;
        resultsButton.interactable = true;
    }

    public string GetResultDirectory()
    {
        int index = resultsDropdown.value;
        return directories[index];
    }
}
