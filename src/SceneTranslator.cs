/*
 * Reads the language index saved under PlayerPrefs key "Lang" (default 0), shows it in the
 * dropdown and passes it to each translator component. Localize also saves the choice.
 * JustTranslate reapplies the current language.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine; using TMPro;
public class SceneTranslator : MonoBehaviour
{
    public TMPTranslator script;
    public TasksTranslator script2;
    public CourseButtonsTranslator script3;
    public TextureTranslator script4;
    public TMPTranslator script5;
    public TMP_Dropdown langDD;
    public int lang;
    void Start () {
        lang = PlayerPrefs.GetInt("Lang", 0);
        langDD.value = lang;
        Localize(lang);
    }
    public void Localize(int num)
    {
        lang = num;
        script.SetCurrentLang(lang);
        script2.SetCurrentLang(lang);
        script3.SetCurrentLang(lang);
        // The texture translator takes the index directly in both methods, since it has no
        // separate translate call.
        script4.TranslateTextures(lang);
        script5.SetCurrentLang(lang);
        PlayerPrefs.SetInt("Lang",lang);
    }
    public void JustTranslate()
    {
        script.Translate();
        script2.Translate();
        script3.Translate();
        script4.TranslateTextures(lang);
        script5.Translate();
    }
}
