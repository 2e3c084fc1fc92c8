using UnityEngine;

/// <summary>
/// The camera that draws the particle effects ParticleLayer shows in the UI. Board positions are
/// multiplied by SCALE to place particles in this camera's space; that space uses board units
/// here, so the factor is one.
/// </summary>
public class ParticleCamera : MonoBehaviour
{
	public static float SCALE = 1f;
}
