/*
 * Translates every TextMeshProUGUI under menuSource from a semicolon-separated text asset in which
 * each line holds an ID followed by one column per language. Start collects the text components
 * recursively and splits the asset into lines. SetCurrentLang then picks the language column,
 * swaps fonts and calls Translate, which matches each component's UUID ID against the line IDs.
 * Start must run before SetCurrentLang, because the arrays that SetCurrentLang fills are sized in
 * Start.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TMPTranslator : MonoBehaviour
{
    string id;
    public Transform menuSource;                    //source for where the translatable text "lives"
    public List<TextMeshProUGUI> tmpugui;           //list of all text objects
    public TextAsset menuTextAsset;
    public TextAsset mainTasksTextAsset;
    public string[] MenuAllText;
    public string[] currentLang;
    public string[] MainMenuIDs;
    public TMP_FontAsset[] fonts;

    /// <summary>
    /// Holds the chosen language as a one-based number, the column index within each line, and is
    /// shared by all instances; SetFont subtracts one from it to index fonts.
    /// </summary>
    public static int LangNum;

    private void Start()
    {
        
        AddTMPS(menuSource);                        //we call fucntion to get all the components into a list
        // Splits on CRLF and LF alike and drops empty lines, so each line of the asset that holds
        // text maps to one index in all three arrays.
        MenuAllText = menuTextAsset.text.Split(new string[] {"\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        currentLang = new string[MenuAllText.Length];
        MainMenuIDs = new string[MenuAllText.Length];
    }
    //NOTE: this script needs elements with TMP components to attached to 
    //      gameObject with its unique UUID
    void AddTMPS(Transform t)       //a recursive function that will go thru all the objects find textMeshPro componenets and add them to list
    {   
        foreach (Transform child in t) 
        {   
            TextMeshProUGUI tmp = child.GetComponent<TextMeshProUGUI>();        //find the component
            if (tmp)                                                            //only objects that have the component are added
            {
                tmpugui.Add(tmp);           //we add it to the respective list
            }
            AddTMPS(child);                 //fianly we cahll it again for the child

        }
    }

    public void SetCurrentLang(int langInt)         //called usually from the manager that controls the file loading, setting language etc
    {

        // Column 0 of each line is the ID, so language 0 reads column 1; e.g. langInt 1 on the
        // line "id;A;B" selects "B".
        LangNum = langInt+1;
        SetFont();
        for (int i = 0; i < MenuAllText.Length; i++)        //array with all the text that will be split into ID and the languages
        {
            string[] parts = MenuAllText[i].Split(';');
            MainMenuIDs[i] = parts[0];
            currentLang[i] = parts[langInt+1];
            
        }
        Translate();        //once done with that we go ahead and change that text
    }
    
    void SetFont()                                      //set the font of the chosen language
    {
        foreach (TextMeshProUGUI txt in tmpugui)        //go thru all the components and set their font
        {
            // fonts must follow the same order as the language columns and hold at least LangNum
            // entries.
            txt.font = fonts[LangNum-1];
        }
    }
    public void Translate()         //transaltor                          
    {
        foreach (TextMeshProUGUI txt in tmpugui)                                //go thru all the components and thier IDs to match them 
        {

            // Every line is compared against every component, so a later duplicate ID overwrites
            // the text set by an earlier one; components without a UUID keep their text.
            for (int i = 0; i < MainMenuIDs.Length; i++)
            {   
                UUID uuid = txt.gameObject.GetComponent<UUID>();
                if (uuid)
                {
                    if (uuid.ID == MainMenuIDs[i])
                    {
                        txt.text = currentLang[i];

                    }
                }
            }
        }
    }

    private void Update()
    {
    }
}
