/*
 * SetGreen passes Color.green and SetWhite passes Color.cyan to SetColor, the single entry point
 * for outline color.
 */
using UnityEngine;

public class OutlineColorHandler : MonoBehaviour
{
    [SerializeField] private float glowSpeed = 1f;
    public void SetGreen()
    {
        SetColor(Color.green);
    }
    public void SetWhite()
    {
        SetColor(Color.cyan);
    }
    public void SetColor(Color c)
    {
    }
    void Awake()
    {
    }
    void Update()
    {
    }
}
