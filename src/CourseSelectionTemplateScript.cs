/*
 * Course button. A click passes the stored scene index, local index and time limit to LoadCourse,
 * which records them in the GameManager, loads the course and shows the lesson description.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CourseSelectionTemplateScript : MonoBehaviour
{
    private GameManager gm;
    [SerializeField]
    private TextMeshProUGUI currentLessonText;

    public int sceneIndex;
    public int localIndex;
    public float timeLimit;
    public string courseName;
    // Start is called before the first frame update
    void Start()
    {
        gm = GameObject.FindGameObjectWithTag("GM").GetComponent<GameManager>();
        // The delegate reads the fields at click time, so values the spawner assigns to the fields
        // still take effect.
        gameObject.GetComponent<Button>().onClick.AddListener(delegate { LoadCourse(sceneIndex, localIndex, timeLimit); });
    }
    

    public void LoadCourse(int sceneIndex,int localIndex, float timeLimit)
    {
        GameManager.courseNumber = localIndex;
        gm.SetTimeLimitInGM(timeLimit);
        // An empty courseName falls back to the GameManager's entry at localIndex. A null name
        // takes the else branch.
        if (courseName == string.Empty)
            gm.SetCurrentCourseNameInGM(gm.courses[localIndex].courseName);
        else gm.SetCurrentCourseNameInGM(this.courseName);
        gm.LoadCourseSceneBased(sceneIndex, localIndex);
        // The description's parent panel is shown first, then filled in.
        currentLessonText.transform.parent.gameObject.SetActive(true);
        currentLessonText.text = gm.GetLessonDescription();
    }
}
