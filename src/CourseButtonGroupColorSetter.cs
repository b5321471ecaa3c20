/*
 * Colours button labels in ranges. Each group paints children startIndex through endIndex
 * inclusive, shifted by two, so the first two children of this transform are never touched.
 */
using UnityEngine;
using TMPro;

public class CourseButtonGroupColorSetter : MonoBehaviour
{
    public CourseButtonGroup[] groups;
    [System.Serializable]
    public struct CourseButtonGroup
    {
        public Color c;
        public int startIndex;
        public int endIndex;
    }
    public void SetGroupColors()
    {
        for (int i = 0; i < groups.Length; i++)
        {
            for (int j = groups[i].startIndex; j <= groups[i].endIndex; j++)
            {
                // Group index 0 maps to child 2. An index past the child count throws.
                transform.GetChild(j + 2).GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().color = groups[i].c;
            }
        }
    }
}
