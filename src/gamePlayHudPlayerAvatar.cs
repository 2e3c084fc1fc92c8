/*
 * Adds nothing to GamePlayHudPlayer; it is a separate component type reusing the base panel
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GamePlayHudPlayerAvatar : GamePlayHudPlayer
{


	public GamePlayHudPlayerAvatar()
	{
	}
}
