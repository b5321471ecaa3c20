/*
 * Translates course button labels. Start collects the first-child text of each holder child and
 * splits the text asset into non-empty lines of semicolon-separated columns. SetCurrentLang takes
 * column langInt+1 from every line and switches all labels to the matching font; Translate then
 * gives line i to label i.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CourseButtonsTranslator : MonoBehaviour
{
    public Transform holder;
    public List<TextMeshProUGUI> courses;
    public TMP_FontAsset[] fonts;
    public TextAsset textSource;
    public string[] lines;
    public string[] currentDictionary;
    private int LangNum;
    void Start()
    {
        AddTmps(holder);
        // Both CRLF and LF endings are accepted, and blank lines are dropped, so line order must
        // match label order.
        lines = textSource.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        currentDictionary = new string[lines.Length];
    }
    private void AddTmps(Transform t)
    {
        foreach(Transform c in t)
        {
            courses.Add(c.GetChild(0).GetComponent<TextMeshProUGUI>());
        }
    }
    private void SetFonts()
    {
        foreach(TextMeshProUGUI c in courses)
        {
            c.font = fonts[LangNum-1];
        }
    }
    public void SetCurrentLang(int langInt)
    {
        // LangNum is one-based, so fonts[LangNum-1] is fonts[langInt]. For langInt 0, the text
        // comes from column 1 and the font from fonts[0]; column 0 is never read.
        LangNum = langInt + 1;
        SetFonts();
        for (int i = 0; i < lines.Length; i++)
        {
            string[] parts = lines[i].Split(new char[] { ';' });
            currentDictionary[i] = parts[langInt+1];
        }
        Translate();
    }
    public void Translate()
    {
        for(int i = 0; i < courses.Count; i++)
        {
            // Pairs by position. More labels than lines throws.
            courses[i].text = currentDictionary[i];
        }
    }
}
