/*
 * Plays a group of particle systems, waits pTimeStart seconds, then moves this object in local
 * space toward a scaled destination. It eases the move over the duration given by DomSetting.
 * Separately, it destroys the object five seconds after Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class ParticleMove : MonoBehaviour {
	public float pTimeLoop = 0;
	public float pTimeStart =0.1f;
	public List<ParticleSystem> pParticles;
	private bool flying;
	private float flyTime;
	private Vector3 flySource;
	private Vector3 flyTarget;
	public Vector3 pPosDestination;
	// Use this for initialization
	void Start () {
		StartCoroutine("waitFly");
		// This runs apart from the flight, so the object is destroyed at five seconds even if the
		// flight is still moving.
		StartCoroutine("destroyParticle");
	}
	public IEnumerator destroyParticle(){
		yield return new WaitForSeconds(5);
		Destroy(this.gameObject);
	}
	public IEnumerator waitFly(){
		foreach(ParticleSystem particle in pParticles){
			particle.Play();
		}
		yield return new WaitForSeconds (pTimeStart);
		this.startFlight ();
	}
	public void startFlight()
	{ 

		this.flySource = this.transform.localPosition;

		// The destination's x and y are multiplied by ParticleCamera.SCALE, and z is forced to 0.
		flyTarget =new Vector3(this.pPosDestination.x*ParticleCamera.SCALE,				this.pPosDestination.y*ParticleCamera.SCALE,				0);

		this.flyTime = Time.time;
		this.flying = true;
	}


	/// <summary>
	/// It clamps elapsedTime to duration. With start 0 and distance 1 it returns 1 - 2^(-10t).
	/// </summary>
	float easeOutExpo (float start, float distance, float elapsedTime, float duration) {
		if (elapsedTime > duration) { elapsedTime = duration; }
		float frequency = -10.0F;
		float curr = (-Mathf.Pow (2, frequency * elapsedTime / duration) + 1);
		return distance * curr + start;
	}
	void Update(){
		if (flying) {
			Fly();	
		}
	}
	public void stopLoop(){
		foreach(ParticleSystem particle in pParticles){
			particle.loop=false;
		}
	}
	public void Fly() 
	{
		float now = Time.time;
		float elapsedTime = now - this.flyTime;

		Vector3 position;

		//escuta se a particula loopar
		float duration = DomSetting.getParticleDuration();
		// This reads only the first particle system, so pParticles must not be empty.
		if(pParticles[0].loop && elapsedTime>=duration-pTimeLoop){
			stopLoop();
		}
		//escuta na variavel do dom

		if( elapsedTime < duration )
		{
			float progress = elapsedTime / duration;
			// Cubing and then easing gives a value of about 0.58 at half the duration, since 0.5
			// cubed is 0.125.
			progress = progress*progress*progress;
			progress = this.easeOutExpo(0, 1, progress, 1f);

			position = Vector3.Lerp(this.flySource, this.flyTarget, progress);
		}
		else
		{
			position = flyTarget;
			this.flySource = this.flyTarget;

		}
		
		this.transform.localPosition = position;

	}
}
