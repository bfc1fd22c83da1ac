/*
 * Keeps a legacy ParticleEmitter on this object silent on each enable, then starts emitting delay
 * seconds later through Invoke.
 */
using UnityEngine;

public class DelayedEmitterStart : MonoBehaviour {
	
	public float delay;
	
	private ParticleEmitter emitter;
	
	// Use this for initialization
	void Awake () {
		emitter = (ParticleEmitter)GetComponent(typeof(ParticleEmitter));
		emitter.emit = false;
	}
	
	public void OnEnable () {
		if (emitter == null)
		 	return;
		 	
		emitter.emit = false;
		
		Invoke("StartEmitter", delay);
		
	}
	
	void StartEmitter () {
		if (emitter == null)
		 	return;
		 	
		emitter.emit = true;	
	}
}
