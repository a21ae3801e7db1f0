/*
 * Drives one player character. It hops between positions: the root moves linearly, topModel rises
 * and falls on a parabola, and the hat bobs. It also places a fading shadow, turns the head to
 * face the environment's clock, and dies on touching an obstacle hand. init supplies the
 * Environment, which scoring, collection, death and quarter lookup all call into. Update advances
 * the hop and the death tilt each frame, and triggers act only between setReady and setEnded. On
 * death, handleDie spawns a splat, picks a DeathType reaction from the hand's speed and reports to
 * the environment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	private PlayerID playerId = default(PlayerID);

	protected float flySpeed = 5f;
	/// <summary>
	/// Hop progress from 0 to 1. It starts at 1, so the player is not flying until jumpTo resets it
	/// to 0.
	/// </summary>
	protected float flyTime = 1f;
 	protected float maxHeight = 0.5f;
	private Vector3 startPos;
	private Vector3 destPos;
	public GameObject topModel;

	protected float y;
	protected float accel;
	protected float v0;
	protected float upTime;
	protected float t;
	protected float thalf;
	/// <summary>
	/// Set once on a fatal obstacle hit, which makes shouldDie false for any later trigger.
	/// </summary>
	protected bool dead = false;
	protected float dieMinFactor = 0.1f;
	protected float dieMaxFactor = 0.9f;
	protected Quaternion deadRot = Quaternion.Euler(70f,0f,0f);
	/// <summary>
	/// Starts at 1 so handleDead does nothing until a ROTATE death sets it to 0.
	/// </summary>
	protected float deadTime = 1f;
	protected float deadSpeed = 3f;
	public GameObject splatPrefab;
	public GameObject wskazowkaSlad;
	protected bool watchRight = true;
	protected Environment environment;
	public Transform splatLoc;
	public GameObject traceSplatPrefab;

	public Animator modelAnimation;
	public Transform muchaGlowa;
	protected float throwForce = 100f;
	protected float torgeForce = 1f;
	public Transform[] ragdollElems;
	public Collider2D bottomCollider;
	protected DeathType currentDeathType;
	protected bool isReady = false;

	public UIPanel muchaPanel;
	public AudioClip buzzClip;
	public AudioSource buzzSource;
	protected float buzzTimeout = 0.3f;
	public PackedSprite cienMuchy;
	protected Vector3 cienLocalPos;

	public Transform hatLocation;
	protected Color destCienColor;
	public Animator jumpAnim;
	public GameObject czulki;
	protected GameObject hat;
	public bool switchHero = true;
	public bool turnOfModelOnJump = false;
	public string idleName = "Ball";
	public float defModY = 0.132f;

	protected float hatJumpDiffUp = 0.1f;
	protected float hatJumpDiffDown = 0.15f;
	protected Vector3 initialHatLoc;
	protected Vector3 destHatPos;

	private bool collidersDisabled = false;

	public Environment Environment{
		get{ return environment; }
	}
	
	public void init(Environment env){
		environment = env;
		initVals();
	}
	public void DisableColliders(){
		collidersDisabled = true;
		Collider[] cols = GetComponentsInChildren<Collider>();
		for (int i = 0; i<cols.Length; i++){
			cols[i].enabled = false;
		}
		foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
			col.enabled = false;
	}
	public void EnableColliders(){
		collidersDisabled = false;
		Collider[] cols = GetComponentsInChildren<Collider>();
		for (int i = 0; i<cols.Length; i++){
			cols[i].enabled = true;
		}
		foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
			col.enabled = true;
	}
	public PlayerID PlayerID{
		get{
			return playerId;
		}
		set{
			playerId = value;
		}
	}
	/// <summary>
	/// t is half a hop's duration: 1/5/2 = 0.1 s at flySpeed 5. accel = 2*0.5/0.01 = 100 and v0 =
	/// (0.5 + 100*0.01/2)/0.1 = 10. So y = v0*u - accel*u²/2 peaks at maxHeight 0.5 at 0.1 s and
	/// returns to 0 at 0.2 s, just as flyTime reaches 1.
	/// </summary>
	protected void initVals(){
		t = 1f/flySpeed/2f;
		accel = 2f*maxHeight/(t*t);
		v0 = (maxHeight+accel*(t*t)/2f)/t;

		// The shadow's resting offset and colour are captured here for positionShadow and
		// applyShadow.
		cienLocalPos = cienMuchy.transform.localPosition;
		destCienColor = cienMuchy.color;
	}
	
	// Use this for initialization
	void Awake () {
		// The hat's rest position is stored before any hop, because handleFlying offsets the hat
		// from it.
		initialHatLoc = hatLocation.localPosition;
		destHatPos = initialHatLoc;
		initVals();
	}

	protected void updateHatPos(){
		hatLocation.localPosition = destHatPos;
	}

	/// <summary>
	/// Hops in place: jumpTo with the current position makes handleFlying run a full cycle without
	/// moving the root.
	/// </summary>
	public void playJump(){
		if(turnOfModelOnJump){
			modelAnimation.Stop();
			topModel.transform.localPosition = new Vector3(topModel.transform.localPosition.x,
			                                               defModY,
			                                               topModel.transform.localPosition.z);
		}
		jumpAnim.enabled = true;
		jumpAnim.Play("jump");
		jumpAnim.SetTrigger("jump");
		StartCoroutine(scheduledReset(0.1f));
		jumpTo(this.transform.position);

		// With v0 at 0 the parabola is never positive, so y clamps to 0 and topModel stays down.
		// The hat bob shrinks to 0.01. v0 returns only when initVals runs again, and initVals does
		// not restore the hat amounts.
		hatJumpDiffDown = 0.01f;
		hatJumpDiffUp = 0.01f;
		v0 = 0f;
	}
	IEnumerator scheduledReset(float time){
		yield return new WaitForSeconds(time);
		jumpAnim.SetBool("jump", false);
	}
	public void playBuzz(){
		if(GameEngine.isSFXOn){
			StartCoroutine(scheduledPlayBuzz(buzzTimeout));
		}
	}
	protected IEnumerator scheduledPlayBuzz(float t){
		yield return new WaitForSeconds(t);
		buzzSource.clip = buzzClip;
		buzzSource.Play();
	}

	/// <summary>
	/// Puts the shadow at the player's x and the destination's height. Alpha is clamp01(3 -
	/// distance), so a distance of 2.5 gives alpha 0.5, and 3 or more hides the shadow.
	/// </summary>
	public void positionShadow(Vector3 destLoc){
		cienMuchy.transform.position = new Vector3(transform.position.x, destLoc.y+cienLocalPos.y, destLoc.z+cienLocalPos.z);
		float factor = Vector3.Distance(cienMuchy.transform.position,this.transform.position);
		factor = Mathf.Clamp01(3f - factor);
		cienMuchy.SetColor(new Color(destCienColor.r, destCienColor.g, destCienColor.b, factor));
	}

	public void applyShadow(){
		cienMuchy.transform.localPosition = cienLocalPos;
	}

	public void setReady(){
		isReady = true;
		setWatch();
	}
	public GameObject getHat(){
		return hat;
	}
	/// <summary>
	/// A non-null pref replaces any current hat with a new instance scaled like the player,
	/// parented to hatLocation, and hides czulki. A null pref removes the hat and shows czulki
	/// again.
	/// </summary>
	public void initHat(GameObject pref){
		if(pref != null){
			if(hat != null){
				Destroy(hat);
			}
			hat = Instantiate(pref) as GameObject;
			hat.transform.localScale = transform.localScale;
			hat.transform.position = hatLocation.position;
			hat.transform.parent = hatLocation.transform;
			czulki.SetActive(false);
		}
		else{
			if(hat != null){
				Destroy(hat);
			}

			czulki.SetActive(true);
		}
	}

	/// <summary>
	/// Each call raises throwForce by up to half of itself, and the field keeps the raised value.
	/// </summary>
	protected void throwFly(float torgue){
		throwForce += Random.value*throwForce/2f;

		if(bottomCollider != null){
			bottomCollider.gameObject.SetActive(true);
		}
		if(ragdollElems != null){
			for(int i = 0; i<ragdollElems.Length; i++){
				throwPart(ragdollElems[i], torgue);
			}
		}
		if(hat != null){
			throwPart(hat.transform, torgue);
		}
	}

	/// <summary>
	/// Reparents the piece to the player root, enables its collider and adds a Rigidbody2D if it
	/// has none. It then pushes the piece up by throwForce, with a sideways part between
	/// -throwForce/2 and +throwForce/2, and spins it with a torque of up to torgue.
	/// </summary>
	protected void throwPart(Transform ragdollElem, float torgue){
		ragdollElem.parent = transform;
		Collider2D col = ragdollElem.GetComponent<Collider2D>();
		col.enabled = true;
		Rigidbody2D rigbod = ragdollElem.gameObject.GetComponent<Rigidbody2D>();
		if(rigbod == null){
			rigbod = ragdollElem.gameObject.AddComponent<Rigidbody2D>();
		}
		// Setting constraints to None frees both position and rotation so the piece can tumble.
		rigbod.constraints = RigidbodyConstraints2D.None;
		rigbod.AddForce(new Vector3(Random.value*throwForce-throwForce/2f, throwForce));
		rigbod.AddTorque(Random.value*torgue);
	}

	/// <summary>
	/// Flips muchaGlowa by the sign of its x scale: positive when the player is right of the clock,
	/// negative when left of it or level with it. watchRight makes the scale change only on a
	/// change of side. The head shrinks to 0.8 with two players and 0.75 with more.
	/// </summary>
	protected void setWatch(){
		if(switchHero && environment != null){
			if(transform.position.x - environment.clockTransform.position.x > 0f){
				if(watchRight){
					watchRight = false;
					muchaGlowa.localScale = new Vector3(1f,1f,1f);
					if(GameFactory.Instance.PlayersCount == 2){
						muchaGlowa.localScale = new Vector3(0.8f,0.8f,0.8f);
					}
					else if(GameFactory.Instance.PlayersCount > 2){
						muchaGlowa.localScale = new Vector3(0.75f,0.75f,0.75f);
					}
				}
			}
			else{
				if(!watchRight){
					watchRight = true;
					muchaGlowa.localScale = new Vector3(-1f,1f,1f);
					if(GameFactory.Instance.PlayersCount == 2){
						muchaGlowa.localScale = new Vector3(-0.8f,0.8f,0.8f);
					}
					else if(GameFactory.Instance.PlayersCount > 2){
						muchaGlowa.localScale = new Vector3(-0.75f,0.75f,0.75f);
					}
				}
			}
		}
	}
	/// <summary>
	/// 0 is upper-left, 1 lower-left, 2 lower-right and 3 upper-right relative to the clock. A
	/// position exactly level with the clock counts as left or lower.
	/// </summary>
	public byte GetQuarter(){
		byte room = 0;
		if(transform.position.x - environment.clockTransform.position.x > 0f){
			if(transform.position.y - environment.clockTransform.position.y > 0f){
				room = 3;
			}
			else{
				room = 2;
			}
		}
		else{
			if(transform.position.y - environment.clockTransform.position.y > 0f){
				room = 0;
			}
			else{
				room = 1;
			}
		}
		return room;
	}

	/// <summary>
	/// After deadTime is reset to 0, the tilt toward deadRot takes 1/deadSpeed, about 0.33 s.
	/// </summary>
	protected void handleDead(){
		if(deadTime < 1){
			deadTime += Time.deltaTime*deadSpeed;
			topModel.transform.rotation = Quaternion.Slerp(Quaternion.identity, deadRot, deadTime);
		}
	}

	public bool isDead(){
		return dead;
	}

	// Update is called once per frame
	void Update () {
		handleFlying();
		handleDead();
	}

	public void FakeDie(float speed){
		handleDie(speed);
	}

	/// <summary>
	/// The death index is (int)(min + Random.value*(max-min)). It gives 0 or 1 for speeds up to 120
	/// and 1 or 2 above 120. The speed &gt; 60 branch leaves the range unchanged, and the upper
	/// bound itself comes only when Random.value is exactly 1.
	/// </summary>
	protected void handleDie(float speed){
		modelAnimation.Stop();
		GameObject gb = Instantiate(splatPrefab) as GameObject;
		gb.transform.position = splatLoc.position;
		gb.transform.parent = environment.transform;
		float maxChoice = 2f;
		float minChoice = 0f;
		if(speed > 60f){
			maxChoice = 2f;
		}
		if(speed > 120f){
			minChoice = 1f;
			maxChoice = 3f;
		}

		currentDeathType = (DeathType)(int)(minChoice + Random.value*(maxChoice - minChoice));
		if(currentDeathType == DeathType.ROTATE){
			StartCoroutine(scheduledMove(gb.transform, new Vector3(0,0, 0.3f), 0.3f));
			// Resetting deadTime starts the tilt in handleDead.
			deadTime = 0f;
		}
		else if(currentDeathType == DeathType.THROW){
			StartCoroutine(scheduledMove(gb.transform, new Vector3(0,0, 0.3f), 0.3f));
			// Both throw reactions shift the splat and the player by +0.3 in z after 0.3 s.
			StartCoroutine(scheduledMove(transform, new Vector3(0,0, 0.3f), 0.3f));
			// Torque grows with impact speed, so speed 180 gives exactly torgeForce. THROW_AWAY
			// uses a fixed 50 times torgeForce instead.
			throwFly(torgeForce*speed/180f);
		}
		else if(currentDeathType == DeathType.THROW_AWAY){
			StartCoroutine(scheduledMove(gb.transform, new Vector3(0,0, 0.3f), 0.3f));
			StartCoroutine(scheduledMove(transform, new Vector3(0,0, 0.3f), 0.3f));
			throwFly(torgeForce*50f);
		}
		muchaPanel.Dismiss();
		environment.handleDied(this, speed);
	}
	protected IEnumerator scheduledMove(Transform tr, Vector3 pos, float time){
		yield return new WaitForSeconds(time);
		tr.position += pos;
	}

	public bool isFlying(){
		if(flyTime < 1f){
			return true;
		}
		else{
			return false;
		}
	}
	public void jumpTo(Vector3 destP){
		startPos = this.transform.position;
		destPos = destP;
		flyTime = 0f;
		upTime = 0f;
	}
	/// <summary>
	/// Per frame, flyTime grows by flySpeed*deltaTime, so a hop takes 0.2 s at speed 5, and the
	/// root lerps from startPos to destPos. The hat sinks by up to hatJumpDiffUp during the first
	/// half, deepest at flyTime 0.25. It rises by up to hatJumpDiffDown during the second half,
	/// highest at 0.75.
	/// </summary>
	protected void handleFlying(){
		if(flyTime < 1f){
			flyTime += Time.deltaTime*flySpeed;
			this.transform.position = Vector3.Lerp(startPos, destPos, flyTime);

			if(flyTime <= 0.25f){
				destHatPos = initialHatLoc - flyTime*4f*Vector3.up*hatJumpDiffUp;
			}
			else if(flyTime > 0.25f && flyTime < 0.5f){
				destHatPos = initialHatLoc - (0.5f-flyTime)*4f*Vector3.up*hatJumpDiffUp;
			}
			else if(flyTime >= 0.5f && flyTime <= 0.75f){
				destHatPos = initialHatLoc + (flyTime-0.5f)*4f*Vector3.up*hatJumpDiffDown;
			}
			else{
				destHatPos = initialHatLoc + (1f-flyTime)*4f*Vector3.up*hatJumpDiffDown;
			}

			upTime += Time.deltaTime;
			thalf = t/2f;
			y = v0*upTime-accel*upTime*upTime*0.5f;
			if(y<0f){
				y = 0f;
			}
			topModel.transform.localPosition = new Vector3(0f,y,0f);

			// Landing runs once per hop, because flyTime is no longer below 1 on later frames. It
			// restores the hat, updates facing, restores the idle model and reports the score.
			if(flyTime >= 1f){
				destHatPos = initialHatLoc;
				setWatch();
				if(turnOfModelOnJump){
					topModel.transform.localPosition = new Vector3(topModel.transform.localPosition.x,
					                                               defModY,
					                                               topModel.transform.localPosition.z);
					modelAnimation.Play(idleName);
				}
				if(environment != null){
					environment.handleScore(this);
				}
			}
			updateHatPos();
		}
	}

	/// <summary>
	/// Only a live player who is not mid-hop can die, so hops pass over obstacles.
	/// </summary>
	protected bool shouldDie(){
		if(!isDead() && !isFlying()){
			return true;
		}
		return false;
	}

	public void setEnded(){
		isReady = false;
	}

	void OnTriggerEnter2D(Collider2D other){
		if(isReady){
			checkDied(other);
			checkCollect(other);
		}
	}
	/// <summary>
	/// Stay repeats the checks while the colliders overlap, so a player who lands on a hand dies as
	/// soon as the hop ends.
	/// </summary>
	void OnTriggerStay2D(Collider2D other){
		if(isReady){
			checkDied(other);
			checkCollect(other);
		}
	}
	/// <summary>
	/// The star's collider must sit on a child of the Star object.
	/// </summary>
	protected void checkCollect(Collider2D other){
		if(other.gameObject.layer == GameEngine.LAYER_STAR){
			Star star = other.gameObject.transform.parent.GetComponent<Star>();
			star.handleCollected();
			environment.handleCollected(this, star);
		}
	}
	/// <summary>
	/// The obstacle's collider must sit on a child of a Wskazowka. A blood splat and a hand trace
	/// are parented to that hand so they turn with it, then death uses the hand's current speed.
	/// </summary>
	protected void checkDied(Collider2D other){
		if(other.gameObject.layer == GameEngine.LAYER_OBSTACLE){
			
			if(!collidersDisabled){		
				if(shouldDie()){
					dead = true;
					Transform obstPlace = other.transform.parent;
					Wskazowka obstacle = obstPlace.GetComponent<Wskazowka>();					
						GameObject traceSplat = Instantiate(traceSplatPrefab,obstacle.bloodPlace.position , Quaternion.identity) as GameObject;
						traceSplat.transform.parent = obstacle.transform;
					GameObject handTrace = Instantiate(wskazowkaSlad,obstacle.getSladPosition() , Quaternion.identity) as GameObject;
					handTrace.transform.parent = obstacle.transform;
					handleDie(obstacle.getSpeed());
				}
			}
		}

	}
}
