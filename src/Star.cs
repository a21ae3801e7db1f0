/*
 * Controls a pooled collectible that grows in on init, then shrinks away after its lifetime or
 * after it is collected. It then reports removal to the environment and despawns itself to the
 * stars pool. Each frame handleCollecting is in one of three states: showing scales up, idle waits
 * out lifetime, and collecting shrinks. init must run on every spawn, because it resets the flags,
 * the timers and the environment reference.
 */
using UnityEngine;

public class Star : MonoBehaviour {
	public Collider2D collid;
	protected bool collected = false;
	protected bool collecting = false;
	protected float collectedTime = 0f;
	protected float collectingSpeed = 1f;
	protected float showingSpeed = 4f;
	public Transform modelTransform;
	public Transform shadowTransform;
	public AudioClip starClip;
	public AudioClip appearClip;
	public AudioSource audioSrc;
	protected Vector3 modelDest = new Vector3(0f,0f,1f);
	protected Vector3 shadowDest = new Vector3(0f,1f,1f);
	protected bool showing = false;
	protected float showTime = 0f;
	protected Vector3 startScale = new Vector3(1f,1f,1f);
	protected Vector3 startHideScale;
	protected float lifetime;
	protected Environment environment;
	protected bool hiding = false;
	public PackedSprite animSprite;

	protected void playClip(AudioClip clp){
		if(GameEngine.isSFXOn){
			audioSrc.clip = clp;
			audioSrc.Play();
		}
	}
	public void init(float lifet, Environment env){
		lifetime = lifet;
		hiding = false;
		environment = env;
		collid.enabled = true;
		collecting = false;
		showing = true;
		collectedTime = 0f;
		// Both start at shadowDest (0,1,1), which is zero width, and reach full scale in
		// 1/showingSpeed = 0.25 s.
		modelTransform.localScale = shadowDest;
		shadowTransform.localScale = shadowDest;
		showTime = Time.time;
		playClip(appearClip);
		animSprite.PlayAnim("idle");
		animSprite.GetComponent<MeshRenderer>().enabled = true;
	}

	public void handleCollected(){
		collid.enabled = false;
		showing = false;
		collecting = true;
		collectedTime = 0f;
		startHideScale = modelTransform.localScale;
		transform.position -= new Vector3(0f,0f,1f);
		playClip(starClip);
		animSprite.PlayAnim("collected");
	}

	// Update is called once per frame
	void Update () {
		handleCollecting();
	}
	protected void handleCollecting(){
		if(showing){
			collectedTime += Time.deltaTime*showingSpeed;
			modelTransform.localScale = Vector3.Lerp(shadowDest, startScale, collectedTime);
			shadowTransform.localScale = Vector3.Lerp(shadowDest, startScale, collectedTime);
			if(collectedTime >= 1f){
				showing = false;
			}
		}
		else if(!collecting && ((Time.time - showTime) > lifetime)){
			showing = false;
			collecting = true;
			hiding = true;
			collectedTime = 0f;
			startHideScale = modelTransform.localScale;
		}
		else if(collecting){
			collectedTime += Time.deltaTime*collectingSpeed;
			// Only a timeout shrinks the model, reaching modelDest at half the time. After a
			// pickup, the model is left to the collected animation and only the shadow shrinks.
			if(hiding){
				modelTransform.localScale = Vector3.Lerp(startHideScale, modelDest, 2f*collectedTime);
			}
			shadowTransform.localScale = Vector3.Lerp(startHideScale, shadowDest, collectedTime);
			// Removal comes 1/collectingSpeed = 1 s after collecting starts.
			if(collectedTime >= 1f){
				environment.handleStarRemoved(this);
				clear();
			}
		}
	}

	public void clear(){
		showing = false;
		collecting = false;
		PathologicalGames.PoolManager.Pools[GameEngine.starsPool].Despawn(this.transform);
	}
}
