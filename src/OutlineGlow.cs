/*
 * Holds a public speed value, 5 by default, for other code to read.
 */
using UnityEngine;

public class OutlineGlow : MonoBehaviour {
  public float speed = 5.0f;
}
