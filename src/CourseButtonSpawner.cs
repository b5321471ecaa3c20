/*
 * At start, clones the template under this object once for each of the first length courses in the
 * GameManager. It copies each course's name, indices and pass time onto the clone's
 * CourseSelectionTemplateScript, then recolours the buttons by group.
 */
using UnityEngine;
using TMPro;

public class CourseButtonSpawner : MonoBehaviour
{
    private GameManager gm;
    [SerializeField]
    private GameObject template;
    [SerializeField]
    private int length;

    // Start is called before the first frame update
    void Start()
    {
        gm = FindObjectOfType<GameManager>();
        // length must not exceed the size of gm.courses, or the indexing throws.
        for (int i = 0; i < length; i++)
        {
            GameObject newTemplate = Instantiate(template, gameObject.transform);
            newTemplate.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = gm.courses[i].courseName;
            newTemplate.transform.GetComponent<CourseSelectionTemplateScript>().localIndex = gm.courses[i].localIndex;
            newTemplate.transform.GetComponent<CourseSelectionTemplateScript>().sceneIndex = gm.courses[i].sceneIndex;
            newTemplate.transform.GetComponent<CourseSelectionTemplateScript>().timeLimit = gm.courses[i].timeInSecondsToPass;
            // Clones keep the template's active state, so each one is switched on here.
            newTemplate.gameObject.SetActive(true);
        }
        // Runs after all clones exist, because the colour setter addresses children by index.
        GetComponent<CourseButtonGroupColorSetter>().SetGroupColors();
    }
}
