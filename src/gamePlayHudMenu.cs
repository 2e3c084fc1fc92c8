/*
 * Holds a chat button assigned in the Unity inspector and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayHudMenu : MonoBehaviour
{
	public Button chatBtn;


	public GamePlayHudMenu()
	{
	}
}
