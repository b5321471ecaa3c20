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
        Test();
   }

   private void Test() {
      string[] dello = new string[PlayerPrefsX.GetStringArray(session.userName + "_NAMES").Length];
      dello = PlayerPrefsX.GetStringArray(session.userName + "_NAMES");

      if (dello == null || dello.Length == 0)
      {
        System.Array.Resize<string>(ref dello, dello.Length + 1);
        dello[dello.Length - 1] = session.userName + "_" + ItemName;
        PlayerPrefsX.SetStringArray(session.userName + "_NAMES", dello);
      }

      int length = 0;
      for (int i = 0; i < dello.Length; i++)
      {
        if (dello[i].Replace(session.userName + "_", "") == ItemName)
        {
          length++;
        }
      }

      if (length <= 0 && length == 0)
      {
        System.Array.Resize<string>(ref dello, dello.Length + 1);
        dello[dello.Length - 1] = session.userName + "_" + ItemName;
        PlayerPrefsX.SetStringArray(session.userName + "_NAMES", dello);
      }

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
      child.transform.localPosition = new Vector3(0, 0, 0);
   }

   public void ReReplace()
   {
      child.transform.SetParent(parent.transform);
      child.transform.position = startPos.position;
   }
}
