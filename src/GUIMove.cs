/*
 * Each frame moves the object a tenth of the way to a fixed point.
 */
using UnityEngine;

public class GUIMove : MonoBehaviour {
	
	Vector3 target = new Vector3(0.3144226f, 1.016108f, -3.528247f);
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
		transform.position = Vector3.Lerp(transform.position, target, .1f);
	
	}
}
