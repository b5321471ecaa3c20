/*
 * On Awake, creates an EventSystem with a forced-active StandaloneInputModule when the scene has
 * none, so UI input still works.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemChecker : MonoBehaviour 
{
	private void Awake () 
	{
		if (!FindObjectOfType<EventSystem>())
		{
			var e = new GameObject("EventSystem");
			e.AddComponent<EventSystem>();
			e.AddComponent<StandaloneInputModule>().forceModuleActive = true;
		}
	}
}
