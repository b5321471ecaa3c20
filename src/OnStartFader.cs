/*
 * Fades the assigned image from opaque to clear after being enabled, then deactivates its own
 * GameObject.
 */
using UnityEngine.UI;
using UnityEngine;

public class OnStartFader : MonoBehaviour
{
	[SerializeField] private Image black;
	[SerializeField] private float speed = 1;

	private float alpha = 1;

	private void OnEnable() {
		alpha = 1;
	}

	private void Update() {
		if (alpha > 0) {
			Color color = black.color;
			color.a = alpha;
			black.color = color;

			// At speed 1 the fade lasts about one second.
			alpha -= Time.deltaTime * speed;
		}
		else {
			gameObject.SetActive(false);
			alpha = 1;
		}
	}
}
