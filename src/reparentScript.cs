/*
 * Moves a child object between a parent and the scene root while restoring its recorded starting
 * pose, toggles another object, and records pickups in player preferences. Start caches the pose,
 * the inventory and its session, so AddItem depends on Start having run.
 */
using UnityEngine;

public class reparentScript : MonoBehaviour
{
   public GameObject parent;
   public GameObject child;
   public GameObject ObjectToActivate;
   private Pose startPos;
   public Transform desiredPos;
   private InventoryMenu inventory;

   [Header("PickUpItem")]
   [SerializeField] private Sprite icon;
   [SerializeField] private string ItemName;
   private User session;

   private void Start()
   {
      startPos = new Pose(child.transform.position, child.transform.rotation);

      inventory = FindObjectOfType<InventoryMenu>();
      session = inventory.Session;
   }

   public void ReParent()
   {
      child.transform.SetParent(parent.transform);
      child.transform.position = startPos.position;
      child.transform.rotation = startPos.rotation;
      // Recording the pose after restoring it leaves the stored pose unchanged, since the child
      // was just placed there.
      startPos = new Pose(child.transform.position, child.transform.rotation);
   }

   public void UnParent()
   {
      child.transform.SetParent(null);
      child.transform.position = startPos.position;
      child.transform.rotation = startPos.rotation;
      startPos = new Pose(child.transform.position, child.transform.rotation);
   }

   public void SetPosition()
   {
      transform.position = desiredPos.position;
      transform.rotation = desiredPos.rotation;
   }

   public void PickItem()
   {
        AddItem();
   }

   private void AddItem() {
      // Item names are stored per user under userName plus "_NAMES", and each entry carries the
      // user name as a prefix.
      string[] names = PlayerPrefsX.GetStringArray(session.userName + "_NAMES");

      if (names == null || names.Length == 0)
      {
        // The count loop below finds the entry added here, so it is not appended a second time.
        System.Array.Resize<string>(ref names, names.Length + 1);
        names[names.Length - 1] = session.userName + "_" + ItemName;
        PlayerPrefsX.SetStringArray(session.userName + "_NAMES", names);
      }

      int count = 0;
      for (int i = 0; i < names.Length; i++)
      {
        if (names[i].Replace(session.userName + "_", "") == ItemName)
        {
          count++;
        }
      }

      // Appends the entry only when no stored name matches ItemName, which keeps one entry per
      // item.
      if (count <= 0 && count == 0)
      {
        System.Array.Resize<string>(ref names, names.Length + 1);
        names[names.Length - 1] = session.userName + "_" + ItemName;
        PlayerPrefsX.SetStringArray(session.userName + "_NAMES", names);
      }

      // The per-item counter goes up on each pickup, so picking the same item three times stores
      // 3.
      if (PlayerPrefs.HasKey(session.userName + "_" + ItemName))
      {
          PlayerPrefs.SetInt(session.userName + "_" + ItemName, PlayerPrefs.GetInt(session.userName + "_" + ItemName) + 1);
          Debug.Log("++++");
      } else
      if (!PlayerPrefs.HasKey(session.userName + "_" + ItemName))
      {
          PlayerPrefs.SetInt(session.userName + "_" + ItemName, 1);
      }

      inventory.PickOnAction(icon, ItemName);
   }

   public void ActivateObject()
   {
      ObjectToActivate.SetActive(true);
   }

   public void DeactivateObject()
   {
      ObjectToActivate.SetActive(false);
   }

   public void AddComp()
   {
      gameObject.AddComponent<Rigidbody>();
   }

   public void Replace()
   {
      child.transform.SetParent(parent.transform);
      // Unlike ReParent, this snaps the child onto the parent's origin instead of its recorded
      // pose.
      child.transform.localPosition = new Vector3(0, 0, 0);
   }

   public void ReReplace()
   {
      child.transform.SetParent(parent.transform);
      child.transform.position = startPos.position;
   }
}
