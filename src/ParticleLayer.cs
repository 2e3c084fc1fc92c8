using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI layer that shows what a particle camera draws, through the camera's render texture.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class ParticleLayer : MonoBehaviour
{
	private Camera pCamera;

	public void SetParticleCamera(Camera cam)
	{
		pCamera = cam;
		RawImage image = GetComponent<RawImage>();
		if (image != null)
		{
			image.texture = (pCamera != null) ? pCamera.targetTexture : null;
		}
	}
}
