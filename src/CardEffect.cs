/*
 * Plays a particle effect whose emission rate accelerates from zero up to MaxParticles, with an
 * optional Sound played near the main camera. Public RampUp passes a check on started and a
 * start-up lambda to Utils.Wait.Until. That lambda activates the object and runs the rate
 * coroutine, which calls OnFinished when the cap is reached. Start re-applies a Hide that was made
 * before it ran.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CardEffect : MonoBehaviour 
{
	public int MaxParticles = 1000;
	public float Rate = 1.0f;
	public float Accel = 2.0f;
	public System.Action OnFinished = null;
	public AudioClip Sound = null;

	bool started = false;
	bool curVisible = true;

	void Start()
	{
		started = true;
		if (!curVisible) Hide();
	}

	void Awake()
	{	
		GetComponent<Renderer>().sortingOrder = 500;
	}

	public void Hide()
	{
		ParticleSystem system = GetComponent<ParticleSystem>();
		system.Stop();
		system.Clear();
		curVisible = false;
	}
	
	public void RampUp(float rate = 0.0f, float accel = 0.0f)
	{
		Utils.Wait.Until(()=>{ return started; }, ()=>{
			gameObject.SetActive(true);
			curVisible = true;
			if (rate == 0.0f)
				rate = Rate;
			if (accel == 0.0f)
				accel = Accel;
			StartCoroutine(RampUp(rate, accel, 0, MaxParticles));
			if (Sound != null)
			{
				AudioSource.PlayClipAtPoint(Sound, Camera.main.transform.position + Camera.main.transform.forward * 1.0f);
			}
		});
	}
	
	IEnumerator RampUp(float rate, float accel, float min, float max)
	{
		var curRate = min;
		var particles = GetComponent<ParticleSystem>();
		var em = particles.emission;
		particles.Play();
		while (true)
		{
			// Rate grows by accel each second and curRate grows by rate. With Rate 1, Accel 2 and
			// a cap of 1000, curRate is about t + t² and reaches the cap near 31 seconds.
			rate += accel * Time.deltaTime;
			curRate += rate * Time.deltaTime;
			if (curRate > max)
				curRate = max;
			em.rate = new ParticleSystem.MinMaxCurve(curRate);
			if (curRate == max)
			{
				if (OnFinished != null)
					OnFinished();
				break;
			}
			yield return null;
		}
	}
}
