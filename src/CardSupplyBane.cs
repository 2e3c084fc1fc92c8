/*
 * Calls Play(0) on the assigned animator every five seconds, starting from Start.
 */
using UnityEngine;
using System.Collections;

public class CardSupplyBane : MonoBehaviour {
	public Animator anim;

	void Start () {
		StartCoroutine (loopAnim ());
	}

	IEnumerator loopAnim() {
		while(true) {
			yield return new WaitForSeconds(Mathf.Round(4.0f)+1.0f);
			anim.Play(0);
		}
	}
}
