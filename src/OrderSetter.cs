/*
 * Tracks a lesson's current step index and announces lesson start, step change and lesson end
 * through UnityEvents. On Awake and on each enable it numbers its TEV3 children by sibling
 * position and prepares the first one; Initialize must then be called to find the tagged director,
 * reset the step and optionally play the initializer timeline.
 */
using UnityEngine.Playables;
using UnityEngine.Events;
using UnityEngine.Timeline;
using UnityEngine;

public class OrderSetter : MonoBehaviour {
	[SerializeField] TimelineAsset initializer;
	PlayableDirector playableDirector;
	[SerializeField] int currentStep;

	public UnityEvent stepChangedEvent;
	public UnityEvent lessonStartedEvent;
	public UnityEvent lessonEndedEvent;

	public void Initialize() {
		// Needs a GameObject tagged "RDD" that carries a PlayableDirector, or this line throws.
		playableDirector = GameObject.FindGameObjectWithTag("RDD").GetComponent<PlayableDirector>();
		currentStep = 0;

		if(initializer)
			playableDirector.Play(initializer);


		lessonStartedEvent.Invoke();
	}

	public int GetCurrentIndex() {
		return currentStep;
	}

	public void UpdateStepIndex(int value) {
		// The value is stored without range checks, so listeners that call GetCurrentIndex from
		// the event see the new step.
		currentStep = value;
		stepChangedEvent.Invoke();
	}

	void OnDisable() {
		// Because this fires on disable, the lesson ends whenever this object or any parent is
		// deactivated.
		lessonEndedEvent.Invoke();
	}

	private void Awake() {
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild(i).GetComponent<TEV3> ())
			{
				transform.GetChild(i).GetComponent<TEV3>().stage = i;
				if (i == 0)
				{
					transform.GetChild (i).GetComponent<TEV3> ().ts = GameObject.FindGameObjectWithTag ("TaskSystem").GetComponent<TaskSystem> ();
					foreach (var item in transform.GetChild (i).GetComponent<TEV3> ().playableDirectors)
					{
						if (item != null)
						{
							item.playableAsset = null;
						}
					}
					transform.GetChild (i).GetComponent<TEV3> ().InitFirst ();
				}
			}
		}
	}

	private void OnEnable() {
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild(i).GetComponent<TEV3> ())
			{
				transform.GetChild(i).GetComponent<TEV3>().stage = i;
				if (i == 0)
				{
					transform.GetChild (i).GetComponent<TEV3> ().ts = GameObject.FindGameObjectWithTag ("TaskSystem").GetComponent<TaskSystem> ();
					foreach (var item in transform.GetChild (i).GetComponent<TEV3> ().playableDirectors) {
						if (item != null)
						{
							item.playableAsset = null;
						}
					}
					transform.GetChild (i).GetComponent<TEV3> ().InitFirst ();
				}
			}
		}
	}
}
