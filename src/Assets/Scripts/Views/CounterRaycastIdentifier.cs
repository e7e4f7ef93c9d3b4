/*
 * Tags a game object with a counter ID that other code can read.
 */
using UnityEngine;
using UnityEngine.UI;

public class CounterRaycastIdentifier : MonoBehaviour {

	public int counterID;
}
