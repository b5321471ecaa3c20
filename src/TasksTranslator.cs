/*
 * Loads semicolon-separated localisation tables from text assets. Each line is one entry, with an
 * ID in column 0 and one column per language after it. Init, run from Start, builds the arrays
 * that SetCurrentLang fills, so it has to run first. SetCurrentLang picks column langInt + 1,
 * swaps the fonts and calls Translate. Translate writes the texts either into each TEV3 task whose
 * UUID matches a main ID or into the on-screen start-up fields.
 */
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine;

public class TasksTranslator : MonoBehaviour
{
    /// <summary>
    /// Holds the language index plus one. SetFont subtracts one, so fonts needs one entry per
    /// language in the same order as the table columns.
    /// </summary>
    public static int LangNum = 1;

    public TextMeshProUGUI mainTaskgui, subTaskgui, infogui, loggui, iLabelgui, lLabelgui, tasksHeader;

    public string[] MText, SText, IText, LText, StartUpText, currentM, currentS, currentI, currentL, currentBS, MainIdS, SubIds, InfoIds, LogIdS;

    public TMP_FontAsset[] fonts;
    public Transform TEV3Source;
    public TextAsset mTextAsset, sTextAsset, iTextAsset, lTextAsset, beforeInitTestAsset;

    public List<TEV3> tev3List;
    private TaskSystem ts;

    private void Start()
    {
        ts = FindObjectOfType<TaskSystem>();
        Init();
    }

    private void Init()
    {
        tev3List = new List<TEV3>();
        AddTEV3S(TEV3Source);
        // Both line-ending styles are split and blank lines dropped, so each element is one table
        // row.
        MText = mTextAsset.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        SText = sTextAsset.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        IText = iTextAsset.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        LText = lTextAsset.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        StartUpText = beforeInitTestAsset.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        currentM = new string[MText.Length];
        currentS = new string[MText.Length];
        currentI = new string[MText.Length];
        currentL = new string[MText.Length];
        // Sized to at least 9, because Translate reads currentBS indices 1 to 8 even when the
        // start-up table is shorter.
        currentBS = new string[Math.Max(9, StartUpText.Length)];
        MainIdS = new string[MText.Length];
        SubIds = new string[SText.Length];
        InfoIds = new string[IText.Length];
        LogIdS = new string[LText.Length];
    }

    /// <summary>
    /// Walks the whole hierarchy below t depth-first and collects every TEV3 it finds, excluding t
    /// itself.
    /// </summary>
    private void AddTEV3S(Transform t)
    {
        foreach (Transform child in t)
        {
            var t3 = child.GetComponent<TEV3>();
            if (t3)
            {
                tev3List.Add(t3);
            }
            AddTEV3S(child);
        }
    }

    public void SetCurrentLang(int langInt)
    {
        // For example, langInt 0 reads column 1 of every row and sets LangNum to 1.
        LangNum = langInt + 1;
        SetFont();
        for (int i = 0; i < MText.Length; i++)
        {
            string[] m = MText[i].Split(';');
            string[] s = SText[i].Split(';');
            string[] info = IText[i].Split(';');
            string[] log = LText[i].Split(';');
            // Rows are matched by position, not by ID, so row i of every table describes the same
            // task.
            currentS[i] = s[langInt + 1];
            currentI[i] = info[langInt + 1];
            currentL[i] = log[langInt + 1];
            currentM[i] = m[langInt + 1];
            MainIdS[i] = m[0];
            SubIds[i] = s[0];
            InfoIds[i] = info[0];
            LogIdS[i] = log[0];
        }

        for (int i = 0; i < StartUpText.Length; i++)
        {
            string[] bs = StartUpText[i].Split(';');
            Debug.Log(bs[langInt+1]);
            currentBS[i] = bs[langInt + 1];
        }

        Translate();
    }

    private void SetFont()
    {
        mainTaskgui.font = fonts[LangNum - 1];
        subTaskgui.font = fonts[LangNum - 1];
        infogui.font = fonts[LangNum - 1];
        loggui.font = fonts[LangNum - 1];
        iLabelgui.font = fonts[LangNum - 1];
        lLabelgui.font = fonts[LangNum - 1];
        tasksHeader.font = fonts[LangNum - 1];
    }

    private bool first = true;

    /// <summary>
    /// Counts only direct children of TEV3Source. Once first is cleared it always returns false, so
    /// later calls take the start-up text branch.
    /// </summary>
    private bool CheckIfLessonStarted()
    {
        if (first)
        {
            int count = 0;
            foreach (Transform child in TEV3Source)
            {
                if (child.gameObject.activeSelf)
                {
                    count++;
                }
            }

            return count > 0;
        }

        return false;
    }
    
    public void Translate()
    {
        var check = CheckIfLessonStarted();
        // Indices 5 to 7 label the info field, the log field and the task header whatever the
        // lesson state.
        iLabelgui.text = currentBS[5];
        lLabelgui.text = currentBS[6];
        tasksHeader.text = currentBS[7];
        if (check)
        {
            infogui.text = null;
            foreach (TEV3 item in tev3List)
            {
                var uuid = item.GetComponent<UUID>();
                if (uuid)
                {
                    for (int i = 0; i < MainIdS.Length; i++)
                    {
                        // Each matching row overwrites the task's current name and the first entry
                        // of its t list. A UUID with no matching row is left unchanged.
                        if (uuid.ID == MainIdS[i])
                        {
                            item.currentTask = currentM[i];
                            item.t[0].stageName = currentS[i];
                            item.t[0].Info = currentI[i];
                            item.t[0].log = currentL[i];
                        }
                    }
                }
            }
        }
        else
        {
            mainTaskgui.text = currentBS[1];
            subTaskgui.text = currentBS[2];
            infogui.text = currentBS[3];
            loggui.text = currentBS[4];
        }

        // With a lesson running and progress at -1, entry 8 replaces the main task text and first
        // is cleared, so later calls report that no lesson has started.
        if (check && ts.progress == -1)
        {
            mainTaskgui.text = currentBS[8];
            first = false;
        }
    }
}
