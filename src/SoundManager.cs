using UnityEngine;

/// <summary>
/// Sound effects, reached through DomClient.pSoundManager. There is no audio output here, so an
/// effect is only noted, and only while the sound FX setting is on.
/// </summary>
public class SoundManager : MonoBehaviour
{
	// The last effect asked for while effects were on.
	public string pLastFx = string.Empty;

	public void playFx(string fxName)
	{
		if (!DomSetting.isSoundFxEnabled())
		{
			return;
		}
		pLastFx = fxName;
	}
}
