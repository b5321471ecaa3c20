/*
 * Collects displayable strings from the scene and appends any that are not yet recorded to
 * semicolon-separated CSV files under Assets/Resources/Lang2. Start runs one pass for each enabled
 * Write flag. In each pass a Create*Dictionary method empties the list fields and refills them
 * with "ID;text;" entries, taken from a recursive Read* walk or from the GameManager's courses. It
 * then compares them with the lines of the matching TextAsset to fill the new* lists. The Write*
 * method reads the CSV file, places the new entries after its existing lines, and writes the
 * result back through FileExt.WriteAllLinesBetter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public class LocalizationScript : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start and read only by ReadGM, so the GM pass depends on Start having found a
    /// GameManager.
    /// </summary>
    private GameManager gm;

    /// <summary>
    /// Each flag turns on one pass in Start. The passes run in this order: tasks, menu, task bar,
    /// GM, stats.
    /// </summary>
    public bool WriteTasks;
    public bool WriteMenu;
    public bool WriteStatsPage;
    public bool WriteGM;
    public bool WriteTaskBar;

    /// <summary>
    /// Roots of the hierarchies that are walked recursively; every descendant is read, not just the
    /// direct children.
    /// </summary>
    public Transform TasksContainer;
    public Transform taskBarContainer;
    public Transform mainMenuContainer;
    public Transform statSource;

    /// <summary>
    /// Each pair holds all entries found in the scene and the subset judged new. Both lists are
    /// replaced at the start of every pass, so values left from an earlier pass are discarded.
    /// </summary>
    public List<string> mainMenuList;
    public List<string> newMainMenuList;

    public List<string> taskBarList;
    public List<string> newTaskBarList;

    public List<string> mainTasksList;
    public List<string> subTasksList;
    public List<string> infoList;
    public List<string> logList;
    public List<string> statList;

    public List<string> newMainTasksList;
    public List<string> newSubTasksList;
    public List<string> newInfoList;
    public List<string> newLogList;
    public List<string> newStatList;

    public List<string> GMList;
    public List<string> newGMList;

    /// <summary>
    /// Only these assets are compared against when deciding what is new. The CSV files that the
    /// Write methods extend are opened separately by fixed paths and are not compared.
    /// </summary>
    public TextAsset TEV3TextAsset;
    public TextAsset sTTextAsset;
    public TextAsset iTextAsset;
    public TextAsset lTextAsset;

    public TextAsset StatTextAsset;

    public TextAsset MenuTextAsset;
    public TextAsset TaskBarTextAsset;

    public TextAsset GMTextAsset;

    public string GMPath;


    public string MainTasksPath;
    public string SubTasksPath;
    public string InfoPath;
    public string LogPath;
    public string MainMenuPath;
    public string TaskBarPath;


    // Start is called before the first frame update
    void Start()
    {
        // FindObjectOfType returns null when no GameManager exists. ReadGM dereferences gm, so the
        // GM pass needs one in the scene.
        gm = FindObjectOfType<GameManager>();
        if (WriteTasks)
        {
            WriteTEV3ToTextAsset();
        }
        if (WriteMenu)
        {
            WriteMenuToTextAsset();
        }
        if (WriteTaskBar)
        {
            WriteTaskBarToTextAsset();
        }
        if (WriteGM)
        {
            WriteGMToTextAsset();
        }
        if (WriteStatsPage)
        {
            WriteStatsToTextAsset();
        }
    }

    /// <summary>
    /// Appends new stat entries after the file's current lines. For example, with 3 lines in
    /// StatsPage.csv and 2 new entries, lines gets 5 slots: slots 0 to 2 come from the file and
    /// slots 3 and 4 from newStatList. The relative path is resolved against the process working
    /// directory.
    /// </summary>
    void WriteStatsToTextAsset()
    {
        CreateStatsDictionary(StatTextAsset);

        if (statList.Count > 0)
        {
            int newIndex = 0;
            string[] fileLines = File.ReadAllLines("Assets/Resources/Lang2/StatsPage.csv");
            // Runs after ReadAllLines, so fileLines holds the content from before this line break
            // was added.
            File.AppendAllText("Assets/Resources/Lang2/StatsPage.csv", Environment.NewLine);
            // Sized as existing lines plus new entries, so both loops below fill every slot
            // exactly once.
            string[] lines = new string[(newStatList.Count + fileLines.Length)];
            for (int l = 0; l < fileLines.Length; l++)
            {
                lines[l] = fileLines[l];
                Debug.Log(fileLines[l]);
            }
            // i starts where the file lines end, and newIndex runs from 0 up to the new count
            // minus one.
            for (int i = fileLines.Length; i < lines.Length; i++)
            {
                lines[i] = newStatList[newIndex];
                newIndex++;
            }
            FileExt.WriteAllLinesBetter("Assets/Resources/Lang2/StatsPage.csv", lines);
        }
    }
    /// <summary>
    /// Builds all four task lists in one call, then extends MainTasks, SubTasks, Info and Log
    /// independently. A file is touched only when its own new list is non-empty.
    /// </summary>
    void WriteTEV3ToTextAsset()
    {
        CreateMainTasksDictionary(TEV3TextAsset, sTTextAsset, iTextAsset, lTextAsset);

        if (newMainTasksList.Count > 0)
        {
            int newIndex = 0;
            string[] fileLines = File.ReadAllLines("Assets/Resources/Lang2/MainTasks.csv");
            File.AppendAllText("Assets/Resources/Lang2/MainTasks.csv", Environment.NewLine);
            string[] lines = new string[(newMainTasksList.Count + fileLines.Length)];
            for (int l = 0; l < fileLines.Length; l++)
            {
                lines[l] = fileLines[l];
                Debug.Log(fileLines[l]);
            }
            for (int i = fileLines.Length; i < lines.Length; i++)
            {
                lines[i] = newMainTasksList[newIndex];
                newIndex++;
            }
            FileExt.WriteAllLinesBetter("Assets/Resources/Lang2/MainTasks.csv", lines);
        }
        if (newSubTasksList.Count > 0)
        {
            int newIndex = 0;
            string[] fileLines = File.ReadAllLines("Assets/Resources/Lang2/SubTasks.csv");
            File.AppendAllText("Assets/Resources/Lang2/SubTasks.csv", Environment.NewLine);
            string[] lines = new string[(newSubTasksList.Count + fileLines.Length)];
            for (int l = 0; l < fileLines.Length; l++)
            {
                lines[l] = fileLines[l];
                Debug.Log(fileLines[l]);
            }
            for (int i = fileLines.Length; i < lines.Length; i++)
            {
                lines[i] = newSubTasksList[newIndex];
                newIndex++;
            }
            FileExt.WriteAllLinesBetter("Assets/Resources/Lang2/SubTasks.csv", lines);
        }
        if (newInfoList.Count > 0)
        {
            int newIndex = 0;
            string[] fileLines = File.ReadAllLines("Assets/Resources/Lang2/Info.csv");
            File.AppendAllText("Assets/Resources/Lang2/Info.csv", Environment.NewLine);
            string[] lines = new string[(newInfoList.Count + fileLines.Length)];
            for (int l = 0; l < fileLines.Length; l++)
            {
                lines[l] = fileLines[l];
                Debug.Log(fileLines[l]);
            }
            for (int i = fileLines.Length; i < lines.Length; i++)
            {
                lines[i] = newInfoList[newIndex];
                newIndex++;
            }
            FileExt.WriteAllLinesBetter("Assets/Resources/Lang2/Info.csv", lines);
        }
        if (newLogList.Count > 0)
        {
            int newIndex = 0;
            string[] fileLines = File.ReadAllLines("Assets/Resources/Lang2/Log.csv");
            File.AppendAllText("Assets/Resources/Lang2/Log.csv", Environment.NewLine);
            string[] lines = new string[(newLogList.Count + fileLines.Length)];
            for (int l = 0; l < fileLines.Length; l++)
            {
                lines[l] = fileLines[l];
                Debug.Log(fileLines[l]);
            }
            for (int i = fileLines.Length; i < lines.Length; i++)
            {
                lines[i] = newLogList[newIndex];
                newIndex++;
            }
            FileExt.WriteAllLinesBetter("Assets/Resources/Lang2/Log.csv", lines);
        }
    }
    /// <summary>
    /// Same append pattern for GM.csv, whose entries are keyed by course index.
    /// </summary>
    void WriteGMToTextAsset()
    {
        CreateGMDictionary(GMTextAsset);

        if (newGMList.Count > 0)
        {
            int newIndex = 0;
            string[] fileLines = File.ReadAllLines("Assets/Resources/Lang2/GM.csv");
            File.AppendAllText("Assets/Resources/Lang2/GM.csv", Environment.NewLine);
            string[] lines = new string[(newGMList.Count + fileLines.Length)];
            for (int l = 0; l < fileLines.Length; l++)
            {
                lines[l] = fileLines[l];
                Debug.Log(fileLines[l]);
            }
            for (int i = fileLines.Length; i < lines.Length; i++)
            {
                lines[i] = newGMList[newIndex];
                newIndex++;
            }
            FileExt.WriteAllLinesBetter("Assets/Resources/Lang2/GM.csv", lines);
        }
    }
    /// <summary>
    /// Same append pattern for MainMenu.csv.
    /// </summary>
    void WriteMenuToTextAsset()
    {
        CreateMainMenuDictionary(MenuTextAsset);
        if (newMainMenuList.Count > 0)
        {
            int newIndex = 0;
            string[] fileLines = File.ReadAllLines("Assets/Resources/Lang2/MainMenu.csv");
            File.AppendAllText("Assets/Resources/Lang2/MainMenu.csv", Environment.NewLine);
            string[] lines = new string[(newMainMenuList.Count + fileLines.Length)];
            for (int l = 0; l < fileLines.Length; l++)
            {
                lines[l] = fileLines[l];
                Debug.Log(fileLines[l]);
            }
            for (int i = fileLines.Length; i < lines.Length; i++)
            {
                lines[i] = newMainMenuList[newIndex];
                newIndex++;
            }
            FileExt.WriteAllLinesBetter("Assets/Resources/Lang2/MainMenu.csv", lines);
        }
    }
    /// <summary>
    /// Same append pattern for TaskBarStatic.csv.
    /// </summary>
    void WriteTaskBarToTextAsset()
    {
       
        CreateTaskBarDictionary(TaskBarTextAsset);
        if (newTaskBarList.Count > 0)
        {
            int newIndex = 0;
            string[] fileLines = File.ReadAllLines("Assets/Resources/Lang2/TaskBarStatic.csv");
            File.AppendAllText("Assets/Resources/Lang2/TaskBarStatic.csv", Environment.NewLine);
            string[] lines = new string[(newTaskBarList.Count + fileLines.Length)];
            for (int l = 0; l < fileLines.Length; l++)
            {
                lines[l] = fileLines[l];
                Debug.Log(fileLines[l]);
            }
            for (int i = fileLines.Length; i < lines.Length; i++)
            {
                lines[i] = newTaskBarList[newIndex];
                newIndex++;
            }
            FileExt.WriteAllLinesBetter("Assets/Resources/Lang2/TaskBarStatic.csv", lines);
        }
    }
    /// <summary>
    /// Decides which scene entries are new, using one of three cases based on the asset's line
    /// array. Splitting on CRLF or LF keeps empty pieces, so text ending in a line break yields a
    /// trailing empty element: "a\nb\nc\n" gives 4 elements, 3 of them non-empty.
    /// </summary>
    private void CreateStatsDictionary(TextAsset t)
    {
        statList = new List<string>();

        ReadStats(statSource);

        newStatList = new List<string>();
        string[] statArray = t.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        // When the asset text has no line break (it is empty or a single line), every scene entry
        // counts as new and the method returns.
        if (statArray.Length == 1)
        {
            for (int i = 0; i < statList.Count; i++)
            {
                newStatList.Add(statList[i]);
            }
            return;
        }
        // Positional case: the first N scene entries are taken as already written, where N is the
        // number of non-empty lines, and only the entries after them are added. With the 4-element
        // array above and 6 entries, entries 3, 4 and 5 are added. When the count is exactly one
        // less than the array length, as with "a\nb\n" and 2 entries, neither branch runs and
        // nothing is new.
        if (statList.Count >= (statArray.Length))
        {
            // Position matching assumes the scene walk returns entries in the same order as when
            // the file lines were written.
            for (int i = Array.FindAll(statArray, l => l != "").Length; i < statList.Count; i++)
            {
                newStatList.Add(statList[i]);
            }
        }
        else if (statList.Count < (statArray.Length - 1))
        {
            // Content case: each non-empty line is cut down to its first two fields, "ID;text;",
            // so any further columns are ignored. A scene entry is added when its ID and text
            // together appear in no line. Every non-empty line needs a ';', otherwise statParts[1]
            // throws.
            List<string> joinList = new List<string>();
            foreach (var s in Array.FindAll(statArray, l => l != ""))
            {
                string[] statParts = s.Split(';');
                joinList.Add(statParts[0] + ";" + statParts[1] + ";");
            }
            for (int i = 0; i < statList.Count; i++)
            {
                if (!joinList.Contains(statList[i]))
                {
                    newStatList.Add(statList[i]);
                }
            }
        }
    }
    /// <summary>
    /// Same three-case comparison as CreateStatsDictionary, applied to texts under
    /// taskBarContainer.
    /// </summary>
    private void CreateTaskBarDictionary(TextAsset t)
    {
        taskBarList = new List<string>();

        ReadTaskBar(taskBarContainer);

        newTaskBarList = new List<string>();
        string[] taskBarArray = t.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        if (taskBarArray.Length == 1)
        {
            for (int i = 0; i < taskBarList.Count; i++)
            {
                newTaskBarList.Add(taskBarList[i]);
            }
            return;
        }
        if (taskBarList.Count >= (taskBarArray.Length))
        {
            for (int i = Array.FindAll(taskBarArray, l => l != "").Length; i < taskBarList.Count; i++)
            {
                newTaskBarList.Add(taskBarList[i]);
            }
        }
        else if (taskBarList.Count < (taskBarArray.Length - 1))
        {
            List<string> joinList = new List<string>();
            foreach (var s in Array.FindAll(taskBarArray, l => l != ""))
            {
                string[] taskBarParts = s.Split(';');
                joinList.Add(taskBarParts[0] + ";" + taskBarParts[1] + ";");
            }
            for (int i = 0; i < taskBarList.Count; i++)
            {
                if (!joinList.Contains(taskBarList[i]))
                {
                    newTaskBarList.Add(taskBarList[i]);
                }
            }
        }
    }
    /// <summary>
    /// Same three-case comparison, applied to main-menu texts. It does not use gm, so it can run
    /// without Start.
    /// </summary>
    public void CreateMainMenuDictionary(TextAsset t)
    {
        mainMenuList = new List<string>();

        ReadTextMenu(mainMenuContainer);

        newMainMenuList = new List<string>();
        string[] mainMenuArray = t.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        if (mainMenuArray.Length == 1)
        {
            for (int i = 0; i < mainMenuList.Count; i++)
            {
                newMainMenuList.Add(mainMenuList[i]);
            }
            return;
        }
        if (mainMenuList.Count >= (mainMenuArray.Length))
        {
            for (int i = Array.FindAll(mainMenuArray, l => l != "").Length; i < mainMenuList.Count; i++)
            {
                newMainMenuList.Add(mainMenuList[i]);
            }
        }
        else if (mainMenuList.Count < (mainMenuArray.Length - 1))
        {
            List<string> joinList = new List<string>();
            foreach (var s in Array.FindAll(mainMenuArray, l => l != ""))
            {
                string[] mainMenuParts = s.Split(';');
                joinList.Add(mainMenuParts[0] + ";" + mainMenuParts[1] + ";");
            }
            for (int i = 0; i < mainMenuList.Count; i++)
            {
                if (!joinList.Contains(mainMenuList[i]))
                {
                    newMainMenuList.Add(mainMenuList[i]);
                }
            }
        }
    }
    /// <summary>
    /// Runs the comparison once for each of the four task files. Here the positional case needs
    /// only count ≥ array length − 1, so every count falls into one of the branches. With "a\nb\n"
    /// and 2 entries, the loop starts at 2 and adds nothing.
    /// </summary>
    public void CreateMainTasksDictionary(TextAsset mt, TextAsset st, TextAsset inf, TextAsset l)
    {
        mainTasksList = new List<string>();
        subTasksList = new List<string>();
        infoList = new List<string>();
        logList = new List<string>();

        // One walk fills all four lists together, so index i in each list refers to the same TEV3
        // object.
        ReadTEV3(TasksContainer);

        newMainTasksList = new List<string>();
        newSubTasksList = new List<string>();
        newInfoList = new List<string>();
        newLogList = new List<string>();

        string[] mtasksArray = mt.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        string[] stasksArray = st.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        string[] infoArray = inf.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        string[] logArray = l.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

        // When there is no line break, every main-task entry is new. Unlike the other Create
        // methods, this block falls through to the sub-task block instead of returning.
        if (mtasksArray.Length == 1)
        {
            for (int i = 0; i < mainTasksList.Count; i++)
            {
                newMainTasksList.Add(mainTasksList[i]);
            }
        }
        else if (mainTasksList.Count >= (mtasksArray.Length - 1))
        {
            for (int i = Array.FindAll(mtasksArray, l => l != "").Length; i < mainTasksList.Count; i++)
            {
                newMainTasksList.Add(mainTasksList[i]);
            }
        }
        else if (mainTasksList.Count < (mtasksArray.Length - 1))
        {
            List<string> joinList = new List<string>();
            // Rebuilds "ID;text;" from each line's first two fields so that it can be compared
            // with the scene entry strings as a whole.
            foreach (var s in Array.FindAll(mtasksArray, l => l != ""))
            {
                string[] mainTaskParts = s.Split(';');
                joinList.Add(mainTaskParts[0] + ";" + mainTaskParts[1] + ";");
            }
            for (int i = 0; i < mainTasksList.Count; i++)
            {
                if (!joinList.Contains(mainTasksList[i]))
                {
                    newMainTasksList.Add(mainTasksList[i]);
                }
            }
        }

        // Same three cases for stage names against the sub-task asset.
        if (stasksArray.Length == 1)
        {
            for (int i = 0; i < subTasksList.Count; i++)
            {
                newSubTasksList.Add(subTasksList[i]);
            }
        }
        else if (subTasksList.Count >= (stasksArray.Length - 1))
        {
            for (int i = Array.FindAll(stasksArray, l => l != "").Length; i < subTasksList.Count; i++)
            {
                newSubTasksList.Add(subTasksList[i]);
            }
        }
        else if (subTasksList.Count < (stasksArray.Length - 1))
        {
            List<string> joinList = new List<string>();
            foreach (var s in Array.FindAll(stasksArray, l => l != ""))
            {
                string[] subTaskParts = s.Split(';');
                joinList.Add(subTaskParts[0] + ";" + subTaskParts[1] + ";");
            }
            for (int i = 0; i < subTasksList.Count; i++)
            {
                if (!joinList.Contains(subTasksList[i]))
                {
                    newSubTasksList.Add(subTasksList[i]);
                }
            }
        }

        // Same three cases for info texts against the info asset.
        if (infoArray.Length == 1)
        {
            for (int i = 0; i < infoList.Count; i++)
            {
                newInfoList.Add(infoList[i]);
            }
        }
        else if (infoList.Count >= (infoArray.Length - 1))
        {
            for (int i = Array.FindAll(infoArray, l => l != "").Length; i < infoList.Count; i++)
            {
                newInfoList.Add(infoList[i]);
            }
        }
        else if (infoList.Count < (infoArray.Length - 1))
        {
            List<string> joinList = new List<string>();
            foreach (var s in Array.FindAll(infoArray, l => l != ""))
            {
                string[] infoParts = s.Split(';');
                joinList.Add(infoParts[0] + ";" + infoParts[1] + ";");
            }
            for (int i = 0; i < infoList.Count; i++)
            {
                if (!joinList.Contains(infoList[i]))
                {
                    newInfoList.Add(infoList[i]);
                }
            }
        }

        // Same three cases for log texts. The early return is safe here because this is the last
        // block.
        if (logArray.Length == 1)
        {
            for (int i = 0; i < logList.Count; i++)
            {
                newLogList.Add(logList[i]);
            }
            return;
        }
        if (logList.Count >= (logArray.Length - 1))
        {
            for (int i = Array.FindAll(logArray, l => l != "").Length; i < logList.Count; i++)
            {
                newLogList.Add(logList[i]);
            }
        }
        else if (logList.Count < (logArray.Length - 1))
        {
            List<string> joinList = new List<string>();
            foreach (var s in Array.FindAll(logArray, l => l != ""))
            {
                string[] logParts = s.Split(';');
                joinList.Add(logParts[0] + ";" + logParts[1] + ";");
            }
            for (int i = 0; i < logList.Count; i++)
            {
                if (!joinList.Contains(logList[i]))
                {
                    newLogList.Add(logList[i]);
                }
            }
        }
    }
    /// <summary>
    /// Same comparison as the task lists, with the positional threshold at array length − 1,
    /// applied to course names.
    /// </summary>
    private void CreateGMDictionary(TextAsset t)
    {
        GMList = new List<string>();

        ReadGM();

        newGMList = new List<string>();
        string[] GMArray = t.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        if (GMArray.Length == 1)
        {
            for (int i = 0; i < GMList.Count; i++)
            {
                newGMList.Add(GMList[i]);
            }
            return;
        }
        if (GMList.Count >= (GMArray.Length - 1))
        {
            for (int i = Array.FindAll(GMArray, l => l != "").Length; i < GMList.Count; i++)
            {
                newGMList.Add(GMList[i]);
            }
        }
        else if (GMList.Count < (GMArray.Length - 1))
        {
            List<string> joinList = new List<string>();
            foreach (var s in Array.FindAll(GMArray, l => l != ""))
            {
                string[] GMParts = s.Split(';');
                joinList.Add(GMParts[0] + ";" + GMParts[1] + ";");
            }
            for (int i = 0; i < GMList.Count; i++)
            {
                if (!joinList.Contains(GMList[i]))
                {
                    newGMList.Add(GMList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Depth-first, pre-order walk: a node's entry comes before its descendants' entries, and
    /// siblings follow hierarchy order, which the positional comparison depends on. Objects lacking
    /// a TextMeshProUGUI or a UUID add nothing but are still descended into.
    /// </summary>
    void ReadStats(Transform statPage)
    {
        foreach (Transform c in statPage)
        {
            if (c.GetComponent<TextMeshProUGUI>() && c.GetComponent<UUID>())
            {
                // The entry format "ID;text;" ends with ';' so that it matches the two-field
                // string the content comparison rebuilds from file lines.
                statList.Add(c.GetComponent<UUID>().ID + ";" + c.GetComponent<TextMeshProUGUI>().text + ";");
            }

            ReadStats(c);
        }
    }
    /// <summary>
    /// Same walk as ReadStats, collecting into mainMenuList.
    /// </summary>
    void ReadTextMenu(Transform mainMenu)
    {
        foreach (Transform c in mainMenu)
        {
            if (c.GetComponent<TextMeshProUGUI>() && c.GetComponent<UUID>())
            {
                mainMenuList.Add(c.GetComponent<UUID>().ID + ";" + c.GetComponent<TextMeshProUGUI>().text + ";");
            }

            ReadTextMenu(c);
        }
    }
    /// <summary>
    /// Same walk as ReadStats, collecting into taskBarList.
    /// </summary>
    void ReadTaskBar(Transform taskBar)
    {
        foreach (Transform c in taskBar)
        {
            if (c.GetComponent<TextMeshProUGUI>() && c.GetComponent<UUID>())
            {
                taskBarList.Add(c.GetComponent<UUID>().ID + ";" + c.GetComponent<TextMeshProUGUI>().text + ";");
            }

            ReadTaskBar(c);
        }
    }
    /// <summary>
    /// Same walk, but keyed on TEV3. Each TEV3 adds four entries sharing its UUID: the current
    /// task, then the stage name, info and log of t[0] only. t must have at least one element.
    /// </summary>
    void ReadTEV3(Transform tasks)
    {
        foreach (Transform c in tasks)
        {
            if (c.GetComponent<TEV3>() != null && c.GetComponent<UUID>() != null)
            {
                mainTasksList.Add(c.GetComponent<UUID>().ID + ";" + c.GetComponent<TEV3>().currentTask + ";");
                subTasksList.Add(c.GetComponent<UUID>().ID + ";" + c.GetComponent<TEV3>().t[0].stageName + ";");
                infoList.Add(c.GetComponent<UUID>().ID + ";" + c.GetComponent<TEV3>().t[0].Info + ";");
                logList.Add(c.GetComponent<UUID>().ID + ";" + c.GetComponent<TEV3>().t[0].log + ";");
            }
            ReadTEV3(c);
        }
    }
    void ReadGM()
    {
        for (int i = 0; i < gm.courses.Length; i++)
        {
            // The array index serves as the ID, so courses[2] gives "2;" followed by its name.
            // Reordering the courses changes which names line up by position.
            GMList.Add(i.ToString() + ";" + gm.courses[i].courseName + ";");
        }
    }
}
