/*
 * Runs one player's clock board: it places the player on a ring of locations, animates the board
 * into view and turns presses into jumps around that ring. The factory sets PlayerID before init,
 * and init must run before show. init sets up the player, gameEngine and both wskazowki. show then
 * either snaps everything into place or starts a state machine that Update moves through
 * WHOLE_HAND, INNER_HAND, ZOOM_IN and FLY to READY. A press jumps to
 * playerLocations[currentDestIndex]; online presses made mid-flight are queued and replayed in
 * LateUpdate. Start, stop, speed and revive go to both wskazowki; death and scoring go up to the
 * GameEngine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using SharpNeat.Utility;

public class Environment : MonoBehaviour {
    protected PlayerID playerId;
    protected Player currentPlayer;
    public Transform clockTransform;

    /// <summary>
    /// init sets this to the score plus 2 plus a random whole number from 0 up to jumpStarsRandom.
    /// </summary>
    protected int nextStarJumps = 0;
    public int minJumpStars = 3;
    public int jumpStarsRandom = 4;
    public Transform[] playerLocations;
    /// <summary>
    /// Index into playerLocations of the next jump target; -1 means no jump yet, so the next local
    /// press targets location 0.
    /// </summary>
    protected int currentDestIndex = 0;
    public Wskazowka[] wskazowki;
    public Star[] starsSpawned;
    protected GameEngine gameEngine;
    protected float minAlfa = 0f;
    protected float maxAlfa = 90f;
    protected int score = 0;
    protected float baseLifeTime = 3f;
    /// <summary>
    /// Passed to every Star spawned by spawnStar.
    /// </summary>
    protected float lifeTime = 3f;
    protected float wholeSpeed = 2f;
    protected float innerSpeed = 2f;
    protected float zoomSpeed = 2f;
    /// <summary>
    /// Camera orthographic sizes: ZOOM_IN goes from startViewport (10) to destViewport (3.8), and
    /// the immediate show path sets destViewport directly.
    /// </summary>
    protected float destViewport = 3.8f;
    protected float startViewport = 10f;
    /// <summary>
    /// Seconds the FLY state lasts before the board becomes READY.
    /// </summary>
    protected float flyTime = 2f;

    public Transform starPrefab;
    public Transform wholeHandDest;
    public Transform innerHandDest;
    public Transform wholeHand;
    public Transform innerHand;
    protected ShowState currentState;
    protected Vector3 startPos;
    protected Vector3 startPos2;
    /// <summary>
    /// Lerp progress for the whole hand and the camera zoom; animTime2 drives the inner hand so
    /// both hands can move at once in INNER_HAND.
    /// </summary>
    protected float animTime = 0f;
    protected float animTime2 = 0f;
    public Animator animatedPoint;
    /// <summary>
    /// Only logged when the fly animation starts; the Animator itself is started by the "start"
    /// trigger.
    /// </summary>
    public string animName = "Env1Point";
    protected int toStart = 0;
    public GameObject arrowPrefab;
    protected UIPanel currentArrow;
    public GameObject[] hands;
    public ZegarHandler[] zegarHandlers;

    /// <summary>
    /// One entry per press that arrived while the player was in the air (online, PlayerID above 0);
    /// LateUpdate replays them one per frame after landing.
    /// </summary>
    private List<bool> jumpQueue = new List<bool>();

    /// <summary>
    /// After setRevived, the first checkWskazowkaStart call unblocks both wskazowki once and sets
    /// started so later calls skip it.
    /// </summary>
    protected bool started = false;
    protected bool revived = false;

    public GameObject[] placeObjs;
    public GameObject gameOverObj;
    public Transform gameOverPos;

    private FastRandom fastRandom;
	
    /// <summary>
    /// Hides every place marker and the game-over object, so ShowGameOver leaves only the game-over
    /// object visible.
    /// </summary>
    private void HidePlaceObjs()
    {
        for (int i = 0; i < placeObjs.Length; i++)
            placeObjs[i].SetActive(false);
        gameOverObj.SetActive(false);
    }

    /// <summary>
    /// Hides the game-over object and shows placeObjs[id]; a negative, out-of-range or null entry
    /// shows nothing. Other place markers are left as they are.
    /// </summary>
    public void ShowPlace(int id)
    {
        gameOverObj.SetActive(false);
        if (id >= 0 && placeObjs != null && placeObjs.Length > id)
            if (placeObjs[id] != null)
                placeObjs[id].SetActive(true);
    }

    public void ShowGameOver()
    {
        this.HidePlaceObjs();
        gameOverObj.SetActive(true);
    }

    public void OnPlayerDied()
    {
        this.ShowGameOver();
    }

    /// <summary>
    /// Network-driven jump: takes the target index and score from the caller and jumps only when
    /// the index changes, so a repeated index is ignored and returns false.
    /// </summary>
    public bool MakeFakeMultiplayerJump(int index, int points)
    {
        score = points;
        if (currentDestIndex != index)
        {
            currentDestIndex = index;
            return this.handleFakePress();
        }
        return false;
    }

    protected void createArrow()
    {
        // The tutorial arrow starts over location 0, the first target of handlePress, and is
        // parented to this board.
        currentArrow = ((GameObject)Instantiate(arrowPrefab)).GetComponent<UIPanel>();
        currentArrow.transform.position = playerLocations[0].transform.position;
        currentArrow.transform.parent = this.transform;
        currentArrow.BringIn();
        gameEngine.showTapHint();
    }

    protected void hideArrow()
    {
        currentArrow.Dismiss();
        gameEngine.hideTapHint();
    }

    protected void placeArrow(Vector3 pos)
    {
        // The 0.2 s delay lets the arrow that hideArrow just dismissed reappear at the new target.
        StartCoroutine(scheduledSetArrow(pos, 0.2f));
    }

    private IEnumerator scheduledSetArrow(Vector3 pos, float timeout)
    {
        yield return new WaitForSeconds(timeout);
        // The arrow may have been destroyed and set to null during the wait; then nothing is
        // shown.
        if (currentArrow != null)
        {
            currentArrow.transform.position = pos;
            currentArrow.BringIn();
            gameEngine.showTapHint();
        }
    }

    /// <summary>
    /// Resets the queue and the target index, seeds the random source and both wskazowki with the
    /// same seed, attaches the player on the last location, and leaves the hands waiting for start.
    /// </summary>
    public void init(Player player, GameEngine gameE, int currentHandId, int seed)
    {
        jumpQueue = new List<bool>();
        // SetUpOrientation reads playerId, which is why PlayerID has to be set before init.
        SetUpOrientation();
        currentDestIndex = -1;
        fastRandom = new FastRandom(seed);

        wskazowki[0].Initialize(0, seed);
        wskazowki[1].Initialize(1, seed);

        if (GameEngine.Instance.GameMode == GameMode.SinglePlayer)
            SetSinglePlayerStartSpeed();

        // The player starts on the last location, so the first jump to index 0 continues round the
        // ring.
        setPlayer(player, playerLocations.Length - 1);
        gameEngine = gameE;
        gameEngine.animatedCamera.orthographicSize = destViewport;
        // One star slot per location, matched by index in spawnStar and cleared in
        // handleStarRemoved.
        starsSpawned = new Star[playerLocations.Length];

        // Example: score 0, Random.value 0.5 and jumpStarsRandom 4 give 0 + 2 + 2 = 4.
        nextStarJumps = score + (int)(UnityEngine.Random.value * jumpStarsRandom) + 2;

        placeRandom();
        setHand(currentHandId);

        if (zegarHandlers != null)
            for (int i = 0; i < zegarHandlers.Length; i++)
                zegarHandlers[i].init();
    }

    public void SetWskazowkiRotation (PlayerUpdateMessage msg)
    {
        wskazowki[0].SetRotation(msg);
        wskazowki[1].SetRotation(msg);
    }


    /// <summary>
    /// Activates only hands[id]; an id outside the array hides every hand.
    /// </summary>
    protected void setHand(int id)
    {
        for (int i = 0; i < hands.Length; i++)
            if (id == i)
                hands[i].SetActive(true);
            else
                hands[i].SetActive(false);

    }
    public void show(bool immediate)
    {
        // Sets wholeHandDest first because both branches move the whole hand toward it.
        SetUpPosition();
        if (immediate)
        {
            wholeHand.localPosition = wholeHandDest.localPosition;
            innerHand.localPosition = innerHandDest.localPosition;
            currentPlayer.transform.position = playerLocations[playerLocations.Length - 1].position;
            currentState = ShowState.READY;
            gameEngine.animatedCamera.orthographicSize = destViewport;

            // The negative x mirrors the player; two players use 0.8 and more than two use 0.75,
            // while a single player keeps its scale.
            if (GameFactory.Instance.PlayersCount == 2)
                currentPlayer.transform.localScale = new Vector3(-0.8f, 0.8f, 0.8f);
            else if (GameFactory.Instance.PlayersCount > 2)
                currentPlayer.transform.localScale = new Vector3(-0.75f, 0.75f, 0.75f);

            currentPlayer.setReady();
            this.setReady();
        }
        else
        {
            animTime = 0;
            // The player rides animatedPoint, so the Animator moves it during FLY.
            currentPlayer.transform.position = animatedPoint.transform.position;
            currentPlayer.transform.parent = animatedPoint.transform;
            startPos = wholeHand.localPosition;
            currentState = ShowState.WHOLE_HAND;
            gameEngine.animatedCamera.orthographicSize = startViewport;
        }
    }

    private void SetUpOrientation ()
    {
        Vector3 scale_direction = Vector3.one;
        Vector3 scale_image = Vector3.one;
        // Two mirrors hand direction and clock and flips the image vertically, Three only flips
        // the image, Four mirrors direction and clock; One keeps the defaults.
        switch (playerId)
        {
            case PlayerID.Two:
                scale_direction = new Vector3(-1, 1, 1);
                scale_image = new Vector3(1, -1, 1);
                clockTransform.localScale = new Vector3(-1, 1, 1);
                break;
            case PlayerID.Three:
                scale_image = new Vector3(1, -1, 1);
                break;
            case PlayerID.Four:
                scale_direction = new Vector3(-1, 1, 1);
                scale_image = new Vector3(1, 1, 1);
                clockTransform.localScale = new Vector3(-1, 1, 1);
                break;
        }


        // Example: Player Two online with four players gives (-1, 1, 1) * 0.5 = (-0.5, 0.5, 0.5).
        if (GameEngine.Instance.GameMode == GameMode.MultiPlayer_Local)
            scale_direction *= 0.6f;

        if (GameEngine.Instance.GameMode == GameMode.MultiPlayer_Online)
            if (GameFactory.Instance.PlayersCount > 2)
                scale_direction *= 0.5f;
            else
                scale_direction *= 0.6f;

        wholeHand.transform.localScale = scale_direction;

        // Hands get only the image flip, not the mode shrink.
        for (int i = 0; i < hands.Length; i++)
            hands[i].transform.localScale = scale_image;
    }
    private void SetUpPosition()
    {
        // Single player moves only Player One; in any mode an ID without a case keeps the prefab's
        // destination.
        switch (GameEngine.Instance.GameMode)
        {
            case GameMode.SinglePlayer:
                if (PlayerID == global::PlayerID.One)
                    wholeHandDest.localPosition = new Vector3(-1.0f, 0, 1.1f);
                break;
                
            case GameMode.MultiPlayer_Local:
                if (PlayerID == global::PlayerID.One)
                    wholeHandDest.localPosition =  new Vector3(-4.0f, 0, 1.1f);
                if (PlayerID == global::PlayerID.Two)
                    wholeHandDest.localPosition =  new Vector3(4.0f, 0, 1.1f);
                break;
                
            case GameMode.MultiPlayer_Online:
                // More than two online players are placed in four screen quadrants.
                if (GameFactory.Instance.PlayersCount > 2)
                {
                    Vector3 quadrantPos = Vector3.zero;
                    switch (playerId)
                    {
                        case PlayerID.One:
                            quadrantPos = new Vector3(-3.25f, 1.7f, 1.1f);
                            break;
                        case PlayerID.Two:
                            quadrantPos = new Vector3(3.25f, 1.7f, 1.1f);
                            break;
                        case PlayerID.Three:
                            quadrantPos = new Vector3(-3.25f, -2.0f, 1.1f);
                            break;
                        case PlayerID.Four:
                            quadrantPos = new Vector3(3.25f, -2.0f, 1.1f);
                            break;
                    }
                    wholeHandDest.localPosition = quadrantPos;
                }
                else
                {
                    if (PlayerID == global::PlayerID.One)
                        wholeHandDest.localPosition =  new Vector3(-4.0f, 0, 1.1f);
                    if (PlayerID == global::PlayerID.Two)
                        wholeHandDest.localPosition =  new Vector3(4.0f, 0, 1.1f);
                }
                break;
        }
    }
    public void stop()
    {
        for (int i = 0; i < wskazowki.Length; i++)
            wskazowki[i].stop();
    }

    void Update()
    {
        this.animateHand();
        
    }

    /// <summary>
    /// Replays at most one queued jump per frame, and only while the player is alive and on the
    /// ground.
    /// </summary>
    void LateUpdate ()
    {
        if (jumpQueue.Count > 0 && !currentPlayer.isDead() && !currentPlayer.isFlying())
        {
            jumpQueue.RemoveAt(0);
            this.handleFakePress();
        }
    }

    /// <summary>
    /// Each timer grows by deltaTime times its speed. With wholeSpeed 2 the whole hand reaches 0.6
    /// after 0.3 s. The inner hand then moves for 0.5 s, the zoom takes 0.5 s with zoomSpeed 2, and
    /// FLY lasts flyTime.
    /// </summary>
    protected void animateHand()
    {
        if (currentState == ShowState.WHOLE_HAND)
        {
            animTime += Time.deltaTime * wholeSpeed;
            wholeHand.localPosition = Vector3.Lerp(startPos, wholeHandDest.localPosition, animTime);
            // Switching at 0.6 rather than 1 lets the inner hand start while the whole hand
            // finishes its slide, which INNER_HAND keeps lerping.
            if (animTime >= 0.6f)
            {
                currentState = ShowState.INNER_HAND;
                animTime2 = 0;
                startPos2 = innerHand.localPosition;
            }
        }
        else if (currentState == ShowState.INNER_HAND)
        {
            animTime += Time.deltaTime * wholeSpeed;
            wholeHand.localPosition = Vector3.Lerp(startPos, wholeHandDest.localPosition, animTime);

            animTime2 += Time.deltaTime * innerSpeed;
            innerHand.localPosition = Vector3.Lerp(startPos2, innerHandDest.localPosition, animTime2);
            if (animTime2 >= 1)
            {
                currentState = ShowState.ZOOM_IN;
                animTime = 0;
            }
        }
        else if (currentState == ShowState.ZOOM_IN)
        {
            animTime += Time.deltaTime * zoomSpeed;
            gameEngine.animatedCamera.orthographicSize = Mathf.Lerp(startViewport, destViewport, animTime);
            if (animTime >= 1)
            {
                currentState = ShowState.FLY;
                // The player is parented to animatedPoint again before the trigger so the
                // animation carries it.
                currentPlayer.transform.parent = animatedPoint.transform;
                Debug.Log("Playing anim: " + animName);
                animatedPoint.enabled = true;
                animatedPoint.SetTrigger("start");
                animTime = 0;
                if (GameEngine.isSFXOn)
                    currentPlayer.playBuzz();
            }
        }
        else if (currentState == ShowState.FLY)
        {
            animTime += Time.deltaTime;
            // The shadow stays on the last location, where the flight ends.
            currentPlayer.positionShadow(playerLocations[playerLocations.Length - 1].position);
            if (animTime >= flyTime)
            {
                // The engine is told the board has started; the player and the tutorial arrow are
                // then made ready.
                currentState = ShowState.READY;
                gameEngine.handleStarted();
                currentPlayer.setReady();
                currentPlayer.applyShadow();
                this.setReady();
            }
        }
        else if (currentState == ShowState.GAME_OVER)
        {
            // Slides the whole hand from startPos to gameOverPos, then shows place 0 and returns
            // to READY.
            this.animTime += Time.deltaTime * wholeSpeed;
            this.wholeHand.localPosition = Vector3.Lerp(this.startPos, this.gameOverPos.localPosition, this.animTime);
            if (this.animTime >= 1)
            {
                this.ShowPlace(0);
                this.currentState = ShowState.READY;
            }
        }
    }

    protected void setReady()
    {
        // The arrow appears only for the single-player tutorial.
        if (GameEngine.showTutorial && gameEngine.GameMode == GameMode.SinglePlayer)
            createArrow();
    }

    public PlayerID PlayerID
    {
        get
        {
            return playerId;
        }
        set
        {
            playerId = value;
        }
    }

    public ShowState getCurrentState()
    {
        return currentState;
    }
    
    protected void setNextStar()
    {
    }

    public void setPlayer(Player pl, int locInd)
    {
        // A previous player object is destroyed before the new one is attached; the target index
        // goes back to -1.
        if (currentPlayer != null)
            Destroy(currentPlayer.gameObject);
        currentPlayer = pl;
        currentPlayer.transform.position = playerLocations[locInd].position;
        currentPlayer.init(this);
        currentDestIndex = -1;
    }

    public void clear()
    {
        // Null slots, where stars were already removed, are skipped.
        for (int i = 0; i < starsSpawned.Length; i++)
        {
            if (starsSpawned[i] != null)
                starsSpawned[i].clear();
        }
    }

    protected void spawnStar(int index)
    {
        Vector3 position = playerLocations[index].position;
        // Stars come from a PoolManager pool and stay parented to it. The slot for this index is
        // overwritten.
        Transform starTransform = PoolManager.Pools[GameEngine.starsPool].Spawn(starPrefab);
        starTransform.position = position;
        starTransform.parent = PoolManager.Pools[GameEngine.starsPool].transform;
        Star star = starTransform.GetComponent<Star>();
        star.init(lifeTime, this);
        starsSpawned[index] = star;
    }

    /// <summary>
    /// The player stands one location behind the next target. Example with 4 locations: index 0 or
    /// -1 gives 3, and index 2 gives 1.
    /// </summary>
    public int getCurrentLocationIndex()
    {
        int destInd = currentDestIndex - 1;
        if (destInd < 0)
            destInd = playerLocations.Length - 1;
        return destInd;
    }

    public void placeRandom()
    {
        for (int i = 0; i < wskazowki.Length; i++)
        {
            wskazowki[i].setWaitForStart();
        }
    }

    /// <summary>
    /// Sets revived and clears started, so the next checkWskazowkaStart unblocks both wskazowki.
    /// </summary>
    public void setRevived()
    {
        revived = true;
        started = false;
        for (int i = 0; i < wskazowki.Length; i++)
        {
            wskazowki[i].reinit();
        }
    }

    public void setSpeedFactor(float f)
    {
        for (int i = 0; i < wskazowki.Length; i++)
        {
            wskazowki[i].setSpeedFactor(f);
        }
    }

    public void handleDied(Player player, float speed)
    {
        // Both wskazowki stop before the engine handles the death.
        for (int i = 0; i < wskazowki.Length; i++)
        {
            wskazowki[i].stop();
        }
        gameEngine.OnPlayerDied(player, speed);
    }

    public void StopClock()
    {
        for (int i = 0; i < wskazowki.Length; i++)
            wskazowki[i].StopRotation();
    }

    public void handleScore(Player pl)
    {	
        score++;
        
        // Online, a PlayerID above 0 reports its own score count; otherwise -1 is passed.
        if ((int)this.PlayerID > 0 && GameEngine.Instance.GameMode == GameMode.MultiPlayer_Online)
            gameEngine.handleScore(pl, score);
        else 
            gameEngine.handleScore(pl, -1);
    }

    /// <summary>
    /// Returns false in every path. In the single-player tutorial a waiting hand unblocks when
    /// score % 4 equals its start quarter; score 5 matches quarter 1. Without the tutorial, any
    /// score of 1 or more unblocks waiting hands.
    /// </summary>
    public bool checkWskazowkaStart()
    {
        if (gameEngine.GameMode == GameMode.SinglePlayer)
        {
            if (GameEngine.showTutorial)
            {
                for (int i = 0; i < 2; i++)
                {
                    if (wskazowki[i].isWaiting())
                        if (score % 4 == wskazowki[i].getStartQuarter())
                            wskazowki[i].setNotBlocked();
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    if (wskazowki[i].isWaiting())
                        if (score >= 1)
                            wskazowki[i].setNotBlocked();
                }
            }
        }

        if (revived)
        {
            if (!started)
            {
                started = true;
                wskazowki[0].setNotBlocked();
                wskazowki[1].setNotBlocked();
            }
        }

        return false;
    }

    /// <summary>
    /// Unblocks both wskazowki and gives each a start speed of 1.9.
    /// </summary>
    public void ForceMoving()
    {
        wskazowki[0].setNotBlocked();
        wskazowki[0].SetStartSpeed(1.9f);

        wskazowki[1].setNotBlocked();
        wskazowki[1].SetStartSpeed(1.9f);
    }

    public void SetSinglePlayerStartSpeed ()
    {
        wskazowki[0].SetStartSingleSpeed();
        wskazowki[1].SetStartSingleSpeed();
    }

    public void handleCollected(Player pl, Star star)
    {
    }

    public void handleStarRemoved(Star star)
    {
        // Clears every slot that refers to this star.
        for (int i = 0; i < starsSpawned.Length; i++)
        {
            if (starsSpawned[i] == star)
                starsSpawned[i] = null;
        }
    }

    /// <summary>
    /// dir is ignored. Online, a press made while the player is in the air is only queued, because
    /// the jump below needs the player on the ground.
    /// </summary>
    public bool handlePress(Direction dir)
    {
        if (GameEngine.Instance.GameMode == GameMode.MultiPlayer_Online && (int)this.PlayerID > 0 && !currentPlayer.isDead() && currentPlayer.isFlying())
            jumpQueue.Add(true);
        
        if (!currentPlayer.isDead() && !currentPlayer.isFlying())
        {
            if (currentDestIndex == -1)
                currentDestIndex = 0;

            // Jumps to the current target, then advances with wraparound; with 4 locations, target
            // 3 jumps there and the index becomes 0.
            currentPlayer.jumpTo(playerLocations[currentDestIndex].position);
            currentDestIndex++;
            if (currentDestIndex >= playerLocations.Length)
                currentDestIndex = 0;

            if (GameEngine.showTutorial && gameEngine.GameMode == GameMode.SinglePlayer)
            {
                // During the first four points the arrow moves to the next target; at score 4 it
                // is removed after 0.2 s.
                if (score < 4)
                {
                    this.hideArrow();
                    this.placeArrow(playerLocations[currentDestIndex].position);
                }
                else if (score == 4)
                {
                    this.hideArrow();
                    Destroy(currentArrow.gameObject, 0.2f);
                    currentArrow = null;
                }
            }
			return true;
        }
		return false;
    }

    /// <summary>
    /// Unlike handlePress it does not advance currentDestIndex; MakeFakeMultiplayerJump sets the
    /// target, and LateUpdate replays use the index as it stands.
    /// </summary>
    public bool handleFakePress()
    {
        if (GameEngine.Instance.GameMode == GameMode.MultiPlayer_Online && (int)this.PlayerID > 0 && !currentPlayer.isDead() && currentPlayer.isFlying())
            jumpQueue.Add(true);
        
        if (!currentPlayer.isDead() && !currentPlayer.isFlying())
        {
            currentPlayer.jumpTo(playerLocations[currentDestIndex].position);
            if (currentDestIndex >= playerLocations.Length)
                currentDestIndex = 0;

            return true;
        }
        return false;
    }

    public void handleHold(Direction dir)
    {
    }

    /// <summary>
    /// Started by name from EnvironmentFactory.DestroyEnvironment; after the delay it removes this
    /// board through the factory.
    /// </summary>
    protected IEnumerator scheduledDestroyEnv(float time)
    {
        yield return new WaitForSeconds(time);
        EnvironmentFactory.OnDestroyEnvironment(this.playerId);
    }
}
