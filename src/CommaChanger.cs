/*
 * At start, splits the text asset on the platform newline and replaces every comma in each line
 * with a semicolon. It then writes the lines to filePath with no trailing newline.
 */
using System;
using UnityEngine;

public class CommaChanger : MonoBehaviour
{
    [SerializeField]
    private TextAsset t;
    [SerializeField]
    private string divider;
    [SerializeField]
    private string filePath;
    private void Start()
    {
        string[] txtLines = t.text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
        for (int i = 0; i < txtLines.Length; i++)
        {
            txtLines[i] = txtLines[i].Replace(",", ";");
        }
        FileExt.WriteAllLinesBetter(filePath, txtLines);
    }
}
