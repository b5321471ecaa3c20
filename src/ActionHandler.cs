/*
 * Moves, rotates and scales this object in per-frame steps scaled by speed and Time.deltaTime, and
 * saves or restores the local transforms of the object and its descendants as three-line JSON
 * files under the persistent data path. Start has to run before the other methods, because it
 * resolves ts, te and the save folder. Reaching a target either advances the task stage through ts
 * or calls Default, which advances a sub-stage and broadcasts messages down the hierarchy.
 */
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ActionHandler : MonoBehaviour
{
    TaskSystem ts;
    TEV3 te;
    /// <summary>
    /// Message that Default broadcasts to this object and its descendants; null or empty skips the
    /// broadcast.
    /// </summary>
    [SerializeField] private string methodName;
    [SerializeField] private float speed;
    [SerializeField] private Vector3 endVector;
    [SerializeField] private Quaternion endQuaternion;
    [SerializeField] private Vector3 endSize;
    [SerializeField] private Vector3 heldRotationVector;

    string path;

    GameObject objects;

    private void SimpleMove()
    {
        transform.position = Vector3.MoveTowards(transform.position, endVector, speed * Time.deltaTime);
    }
    private void SimpleRotation()
    {
        transform.rotation = Quaternion.Lerp(transform.rotation, endQuaternion, speed * Time.deltaTime);
    }
    private void SimpleScale()
    {
        // Lerp with factor speed * deltaTime closes a fixed fraction of the remaining gap each
        // frame, so it slows near the target: speed 3 at 0.02 s per frame closes 6% of the gap per
        // frame.
        transform.localScale = Vector3.Lerp(transform.localScale, endSize, speed * Time.deltaTime);
    }
    void OnSceneUnLoaded(Scene scene)
    {
    }
    void OnDestroy()
    {
        SceneManager.sceneUnloaded -= OnSceneUnLoaded;
    }
    public void Rotation()
    {
        // Turns by heldRotationVector * speed degrees per second; Unity's quaternion equality is
        // approximate, so Default runs once the rotation comes within a tiny tolerance of
        // endQuaternion.
        transform.Rotate(heldRotationVector * speed * Time.deltaTime);
        if (transform.rotation == endQuaternion)
        {
            Default();
        }
    }
    public void InverseRotation()
    {
        transform.Rotate(heldRotationVector * -speed * Time.deltaTime);
        if (transform.rotation == endQuaternion)
        {
            Default();
        }
    }
    public void TowardsMove()
    {
        transform.position = Vector3.MoveTowards(transform.position, endVector, speed * Time.deltaTime);
        // Runs on every call while the object sits on endVector, and each time it requests the
        // stage after te.stage.
        if (transform.position == endVector)
        {
            ts.SetStage(te.stage + 1);
        }
    }
    public void UpMovement()
    {
        // Lerping toward a point one unit away moves exactly t = deltaTime * speed units, e.g.
        // speed 3 at 0.02 s gives 0.06 up per frame; t above 1 clamps to one unit.
        transform.position = Vector3.Lerp(transform.position, transform.position + Vector3.up, Time.deltaTime * speed); 
    }
    public void DownMovement()
    {
        transform.position = Vector3.Lerp(transform.position, transform.position - Vector3.up, Time.deltaTime * speed);
    }
    public void LeftMovement()
    {
        transform.position = Vector3.Lerp(transform.position, transform.position-Vector3.right, Time.deltaTime * speed);
    }
    public void RightMovement()
    {
        transform.position = Vector3.Lerp(transform.position, transform.position+Vector3.right, Time.deltaTime * speed);
    }
    void Start()
    {
        objects = GameObject.FindGameObjectWithTag("Interactables");
        SceneManager.sceneUnloaded += OnSceneUnLoaded;
        // Needs a parent with TEV3 and an object tagged TaskSystem; a missing parent or tagged
        // object throws here.
        te = transform.parent.gameObject.GetComponent<TEV3>();
        ts = GameObject.FindGameObjectWithTag("TaskSystem").GetComponent<TaskSystem>();
        path = Application.persistentDataPath + "/TrashData";
        // With a session, saves go to a subfolder named after the session's userName.
        if (ts.Session != null)
        {
            path = Application.persistentDataPath + "/TrashData/" + ts.Session.userName;
        }
    }

    public void SetSub()
    {
        te.SetSubStage();
    }
    private void GetSelfTransform()
    {
        if (File.Exists(path + "/" + gameObject.name + "pos.zxc"))
        {
            string[] text = File.ReadAllLines(path + "/" + gameObject.name + "pos.zxc");
            transform.localPosition = JsonUtility.FromJson<Vector3>(text[0]);
            transform.localRotation = JsonUtility.FromJson<Quaternion>(text[1]);
            transform.localScale = JsonUtility.FromJson<Vector3>(text[2]);
        }
    }
    private void GetChildTransform(Transform t)
    {
        foreach (Transform child in t)
        {
            // Child files are keyed by child name plus parent name, matching
            // SetChildTransformAsync; recursion only goes into a child whose own file exists.
            if (File.Exists(path + "/" + child.gameObject.name + child.parent.name + "pos.zxc"))
            {
                string[] text = File.ReadAllLines(path + "/" + child.gameObject.name + child.parent.name + "pos.zxc");
                child.localPosition = JsonUtility.FromJson<Vector3>(text[0]);
                child.localRotation = JsonUtility.FromJson<Quaternion>(text[1]);
                child.localScale = JsonUtility.FromJson<Vector3>(text[2]);
                GetChildTransform(child);
            }
        }
    }
    async void SetSelfTransformAsync()
    {
        // The transform is read into strings on the calling thread, because Unity objects may only
        // be used from the main thread; only the file write runs on the thread pool.
        string position = JsonUtility.ToJson(this.transform.localPosition);
        string rotation = JsonUtility.ToJson(this.transform.localRotation);
        string scale = JsonUtility.ToJson(this.transform.localScale);
        string objectName = gameObject.name;
        await Task.Run(() =>
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            File.WriteAllText(path + "/" + objectName + "pos.zxc", position + System.Environment.NewLine + rotation + System.Environment.NewLine + scale);
        });
    }
    public async void SetChildTransformAsync(Transform t)
    {
        foreach (Transform child in t)
        {
            string position = JsonUtility.ToJson(child.localPosition);
            string rotation = JsonUtility.ToJson(child.localRotation);
            string scale = JsonUtility.ToJson(child.localScale);
            string objectName = child.gameObject.name + child.parent.name;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            await Task.Run(() =>
            {
                System.IO.File.WriteAllText(path + "/" + objectName + "pos.zxc", position + System.Environment.NewLine + rotation + System.Environment.NewLine + scale);
            });
            // Each child's write is awaited before the next sibling, but this recursive call is
            // not awaited, so deeper levels are written alongside the remaining siblings.
            SetChildTransformAsync(child);
        }
    }

    public void Default()
    {
        Debug.Log("Def");
        // The sub-stage advances first; then methodName goes to every component on this object and
        // its descendants, and OnPickUp follows only when the object has children.
        te.SetSubStage();
        if (methodName != "" && methodName != null)
        {
            BroadcastMessage(methodName);
        }
        if (transform.childCount > 0)
        {
            BroadcastMessage("OnPickUp");
        }
    }
}
