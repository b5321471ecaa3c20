/*
 * At Start, snapshots the world position, rotation, local scale and active flag of its own object
 * and of every descendant into parallel lists. The component survives scene loads. ResetObjects
 * writes each snapshot back wherever it differs, then raises onResetted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
public class Saver : MonoBehaviour
{
    public static Saver instance;
    public List<GameObject> savedObjects = new List<GameObject>();
    public List<Vector3> positions = new List<Vector3>();
    public List<Quaternion> rotations = new List<Quaternion>();
    public List<Vector3> scales = new List<Vector3>();
    public List<bool> actives = new List<bool>();
    public List<GameObject> test = new List<GameObject>();

    private int scene;
    public UnityEvent onResetted;
    private void Awake()
    {
        // The lists keep references to the objects captured at Start while this object outlives
        // scene changes.
        DontDestroyOnLoad(gameObject);
        scene = SceneManager.GetActiveScene().buildIndex;
    }

    /// <summary>
    /// Recurses depth-first, appending to all five lists together, so index i in each list belongs
    /// to savedObjects[i]. Adding an object twice stores duplicate entries.
    /// </summary>
    public void AddObject(Transform g)
    {
        savedObjects.Add(g.gameObject);
        positions.Add(g.position);
        rotations.Add(g.rotation);
        scales.Add(g.localScale);
        actives.Add(g.gameObject.activeSelf);

        for (var i = 0; i < g.transform.childCount; i++)
        {
            AddObject(g.transform.GetChild(i));
        }
        
    }

    private void Start()
    {
        AddObject(gameObject.transform);
    }

    public void ResetObjects()
    {
        // Every list is read with the same index i, relying on AddObject's alignment.
        for (var i = 0; i < savedObjects.Count; i++)
        {
            if (savedObjects[i].transform.position != positions[i])
            {
                // Only position changes are logged, by object name, before being restored.
                Debug.Log(savedObjects[i].name);
                savedObjects[i].transform.position = positions[i];
            }
            if (savedObjects[i].transform.rotation != rotations[i])
            {
                savedObjects[i].transform.rotation = rotations[i];
            }

            if (savedObjects[i].transform.localScale != scales[i])
            {
                savedObjects[i].transform.localScale = scales[i];
            }

            if (savedObjects[i].activeSelf != actives[i])
            {
                savedObjects[i].SetActive(actives[i]);
            }
        }
        // Listeners run after every saved object has been restored.
        onResetted.Invoke();
    }

    public void ResetColors()
    {
    }
}
