/*
 * Runs a round of the game. Keyboard input picks one of four directions, the player strip slides
 * out to the matching StripPositions entry, waits Timer seconds there, then eases back to
 * StartingPosition, with a trail drawn each way. It drives StripSpawner, CubeManager, PlayerData
 * and UI components. A full stack of nine layers triggers CreateChargedCube, which awards a point
 * and clears the stack. ExplodePlayer ends a round: it banks money and scores, shows an explosion
 * and a screenshot, and opens the summary panel. ResetGame starts the next round.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EasyMobile;
using UnityEngine.Events;

public class GameManager : MonoBehaviour {

	public bool GameRunning = true;
	public bool EditorMode = false;
	/// <summary>
	/// Set when a round starts. While this is true after GameRunning goes false, Update keeps
	/// pulling the strip home for GameResetTimer seconds.
	/// </summary>
	private bool GameHasRan = false;

	public int MoneyEarned = 0;
	private int LastMoneyEarned = 0;

	public int LayersAcquired = 0;

    public Transform[] StripPositions = new Transform[4];
	public Transform StartingPosition;
	/// <summary>
	/// False from the moment a move starts until the strip is back in the 4-unit cell of
	/// StartingPosition, which blocks new moves in between.
	/// </summary>
	private bool CanMove = true;
	private Transform PositionToMoveTo;
	public GameObject PlayerStrip;
	public float smoothFactor = 2.0f;

	public GameObject Explosion;

    public float BaseTimer = 0.5f;
    public float Timer = 0.5f;
    public int DirectionToMove = -1;
    /// <summary>
    /// Direction of the last outbound move, consumed by SpawnReturnTrail; -1 means no return trail
    /// is pending.
    /// </summary>
    private int ReturnDirection = -1;
    public float GameResetTimer = 5.0f;

    public bool RandomOrder = true;

    public GameObject[] ScoreUI;
	public GameObject[] m_SummaryUI;
	public GameObject SummaryCubeDoublerButton;
    public GameObject UIRetry;

	public AudioClip explodeCharge;
    public AudioClip[] ExplosionSoundEffects;
    public AudioClip PointSound;
    public AudioClip m_SwipeSound;
    public AudioClip m_SwipeBackSound;

    public GameObject ChargedCube;
	public AudioClip m_CubeCharging;
	public GameObject BtnWatchAdd;
	private bool ChargedCubeReset = false;

    public GameObject SkinButton;
    /// <summary>
    /// Seconds during which movement input is ignored after a reset.
    /// </summary>
    private float InputBuffer = 0;

    public GameObject TrailEffect;
    private GameObject Trail;

    public GameObject ScreenManager;
    public Animator AnimatorToOpen;
    public GameObject UtilityManager;

	/// <summary>
	/// PositionAt is the direction the strip is currently out at, or -1 when it is home.
	/// OverrideDirection carries a key pressed while the strip is out.
	/// </summary>
	private int OverrideDirection = -1;
	private int PositionAt = -1;

	private bool m_ContinueActivated = false;
	public Animator m_ContinuePanel;
	public bool PlayerHasContinued = false;

	public Animator OpenCloseAnim;
	public GameObject OpenCloseButton;

	public PlayerData playerData;
	private InAppPurchase inAppPurchase;

	private bool shareCountedForRound;

	public GameObject AudioGameObject;

	public bool showGuides;
    private GameObject chargedCubeInstance;
	/// <summary>
	/// Stops the round's money from being doubled twice, whether by the owned product or by
	/// doubleBitsPurchased.
	/// </summary>
	private bool appliedDoubler;
    /// <summary>
    /// Prevents overlapping ExplodePlayer runs; only ResetGame clears it.
    /// </summary>
    private bool isExploding;

	void Start () {

        // The trail and the charged cube are each created once, hidden, and reused every round.
        Trail = Instantiate(TrailEffect, new Vector3(PlayerStrip.transform.position.x + 4, PlayerStrip.transform.position.y - 0.5f, PlayerStrip.transform.position.z), transform.rotation);
        Trail.SetActive(false);
        
        chargedCubeInstance = Instantiate(ChargedCube, transform.position, transform.rotation);
        chargedCubeInstance.SetActive(false);

        // Editor mode skips loading player data, muting, purchases and the timer setup.
        if (EditorMode == false)
		{
			playerData = GetComponent<PlayerData>();
			if(playerData.playerState.isMuted) 
			{
				AudioGameObject.GetComponent<AudioManager>().MuteAudio();
			}

			inAppPurchase = GetComponent<InAppPurchase>();

			Timer = BaseTimer;
            // Hidden until a round has been played; ExplodePlayer shows it again.
            if(playerData.playerState.NumberOfPlayThroughs <= 0)
            {
                OpenCloseButton.SetActive(false);
            }
        }

			
	}

	//We want to mute the game if the user goes to their music app. 
	void OnApplicationPause(bool pauseStatus)
    {
		// Without player data the mute preference is unknown, so a pause changes nothing.
		if(playerData == null) {
			return;
		}
		
		// On resume, audio comes back only if the player has not muted it in their settings.
		if (pauseStatus == true)
        {
			AudioGameObject.GetComponent<AudioManager>().MuteAudio();
		} else if(playerData.playerState.isMuted == false) {
				
                AudioGameObject.GetComponent<AudioManager>().UnmuteAudio();
		}
			
    }

	/// <summary>
	/// Starts an outbound move. It records the direction as PositionAt and ReturnDirection and
	/// places the trail 3.8 units from the strip, on a side that depends on the direction, and 0.5
	/// below it. It parents the trail to the strip and blocks further moves until the strip is
	/// home.
	/// </summary>
	public void MoveToPosition(Transform InsertedPosition)
	{
        PositionAt = DirectionToMove;

        Vector3 InitialTrailPosition = new Vector3();

        if (DirectionToMove == 3)
        {
            InitialTrailPosition = new Vector3(PlayerStrip.transform.position.x + 3.8f, PlayerStrip.transform.position.y - 0.5f, PlayerStrip.transform.position.z);
        }
        if(DirectionToMove == 2)
        {
            InitialTrailPosition = new Vector3(PlayerStrip.transform.position.x, PlayerStrip.transform.position.y - 0.5f, PlayerStrip.transform.position.z + 3.8f);
        }
        if(DirectionToMove == 1)
        {
            InitialTrailPosition = new Vector3(PlayerStrip.transform.position.x - 3.8f, PlayerStrip.transform.position.y - 0.5f, PlayerStrip.transform.position.z);
        }
        if(DirectionToMove == 0)
        {
            InitialTrailPosition = new Vector3(PlayerStrip.transform.position.x, PlayerStrip.transform.position.y - 0.5f, PlayerStrip.transform.position.z - 3.8f);
        }

        // Clearing stops the trail from drawing a streak between where it last was and the new
        // start point.
        Trail.GetComponent<TrailRenderer>().Clear();
        Trail.SetActive(true);
        Trail.transform.position = InitialTrailPosition;
        
        Trail.transform.parent = PlayerStrip.transform;
        Trail.transform.eulerAngles = new Vector3(90, 0f, 0f);
        
        ReturnDirection = DirectionToMove;
        GetComponent<StripSpawner>().setPlayerPosition(DirectionToMove);

        DirectionToMove = -1;
        // Restarts the dwell time, which Update counts down once the strip arrives.
        Timer = BaseTimer;
        CanMove = false;
        PositionToMoveTo = InsertedPosition;

    }

    /// <summary>
    /// Does nothing unless an outbound move is pending. Each direction starts the trail 4 units out
    /// on the side opposite the outbound one; for example, direction 1 went out with the trail at x
    /// - 3.8 and returns with it at x + 4.
    /// </summary>
    public void SpawnReturnTrail()
    {
        if(ReturnDirection >= 0)
        {
            Vector3 ReturnPosition = new Vector3();

            if(ReturnDirection == 1)
            {
                ReturnPosition = new Vector3(PlayerStrip.transform.position.x + 4, PlayerStrip.transform.position.y - 0.5f, PlayerStrip.transform.position.z);
            }
            if(ReturnDirection == 0)
            {
                ReturnPosition = new Vector3(PlayerStrip.transform.position.x, PlayerStrip.transform.position.y - 0.5f, PlayerStrip.transform.position.z + 4);
            }
            if(ReturnDirection == 3)
            {
                ReturnPosition = new Vector3(PlayerStrip.transform.position.x - 4, PlayerStrip.transform.position.y - 0.5f, PlayerStrip.transform.position.z);
            }
            if(ReturnDirection == 2)
            {
                ReturnPosition = new Vector3(PlayerStrip.transform.position.x, PlayerStrip.transform.position.y - 0.5f, PlayerStrip.transform.position.z - 4);
            }

            if(GameRunning == true)
            {
                GetComponent<AudioSource>().PlayOneShot(m_SwipeBackSound);
            }
            
            Trail.GetComponent<TrailRenderer>().Clear();
            Trail.SetActive(true);
            Trail.transform.position = ReturnPosition;
            
            Trail.transform.parent = PlayerStrip.transform;
            Trail.transform.eulerAngles = new Vector3(90, 0f, 0f);

            // Cleared so the return trail is drawn only once per move.
            ReturnDirection = -1;
            

        }
    }

    /// <summary>
    /// Normal game-over path: no score bonus and radius 11, so the charge sound and delay play.
    /// </summary>
    public void ExplodeThePlayer()
    {
        StartCoroutine(ExplodePlayer(false, 11));
    }

	/// <summary>
	/// Pulls the strip home, marks the continue as used, and starts the countdown shown on the
	/// continue panel.
	/// </summary>
	public void OpenContinueScreen()
	{
        GetComponent<StripSpawner>().ResetPlatforms();
        PlayerHasContinued = true;

        PositionToMoveTo = StartingPosition;

        ScreenManager.GetComponent<ScreenManager>().OpenPanel(m_ContinuePanel);
		GetComponent<RadialProgBar>().CountDown = true;
	}

	/// <summary>
	/// Continuing resumes the round with spawning and platforms reset. Declining ends the round
	/// with a radius 12 explosion, which skips the charge delay.
	/// </summary>
	public void continueOrEndGame(bool continueGame)
	{
		if(continueGame == true)
		{                                                            
			GameRunning = true;
			GetComponent<StripSpawner>().ResetSpawningElements();
            GetComponent<StripSpawner>().ResetPlatforms();

        }
		else
		{
			//End the Game
			GameRunning = false;
			PlayerHasContinued = true;
			StartCoroutine(ExplodePlayer(false, 12));
		}
	}

	/// <summary>
	/// Doubles the round's money and adds the doubled total to the piggybank and currency, on top
	/// of the amount ExplodePlayer already added. appliedDoubler makes repeat calls do nothing.
	/// </summary>
	public void doubleBitsPurchased()
	{
		if(appliedDoubler) return;

		MoneyEarned = MoneyEarned*2; // Double the amount they have earned for the round.
		LastMoneyEarned = MoneyEarned; // We starting this as the last money earned as we will automically add this to the bank
		playerData.addToPiggybank(MoneyEarned, false); // dont add to highscore as highscore wont change
		playerData.updateCurrency(MoneyEarned);  // update the total currency with new amount
		playerData.checkForNewSkinsUnlocked();
		playerData.SavePlayerState(); // save the state of the player data
		updateMoneyEarned(); // update the UI with new money.
		

		// The button shows as disabled when the doubler product is owned, and as normal otherwise.
		SummaryCubeDoublerButton.GetComponent<Animator>().SetBool("Disabled", inAppPurchase.hasPurchasedProduct("Double the Bits"));
		SummaryCubeDoublerButton.GetComponent<Animator>().SetBool("Normal", !inAppPurchase.hasPurchasedProduct("Double the Bits"));


		appliedDoubler = true;
		
	}

    /// <summary>
    /// Ends the round in timed steps. It records the highscore, stops spawning, shakes the stack
    /// via FreakOut, captures part of the screen and spawns the explosion. It then banks the money,
    /// flashes the screen and, two seconds later, opens the summary panel. A Raduis of 12 skips the
    /// charge sound and wait.
    /// </summary>
    public IEnumerator ExplodePlayer(bool IncreaseScore, int Raduis)
    {
        if(isExploding == true)
        {
            yield break;
        }

        isExploding = true;

        // ResetGame sets -1 when it shows the first-play popup; reaching an explosion returns the
        // count to 0.
        if(playerData.playerState.NumberOfPlayThroughs == -1)
        {
            playerData.playerState.NumberOfPlayThroughs = 0;
        }

		LastMoneyEarned = 0;
		OpenCloseButton.SetActive(true);

		// Using >= means a tie with the highscore is also saved and reported.
		if(LayersAcquired >= playerData.playerState.Highscore) {

			playerData.playerState.Highscore = LayersAcquired;
			playerData.SavePlayerState();
			
			// if the new score is greater than their current highscore, publish score.
            string Leaderboard = GameServiceManager.GetLeaderboardByName("Platform Score").IOSId;

            Leaderboard = GameServiceManager.GetLeaderboardByName("Platform Score").AndroidId;  

			Social.ReportScore(LayersAcquired, Leaderboard, (bool success) =>
			{
				//Doesnt Matter
			});

		}

        GetComponent<StripSpawner>().ResetSpawningElements();
        GameRunning = false;
        PlayerHasContinued = false;

        PositionToMoveTo = StartingPosition;
        GetComponent<StripSpawner>().InvalidateStrips();

        // FreakOut makes CubeManager shake the stack once it reaches the origin. It is switched
        // off again before the explosion spawns.
        PlayerStrip.GetComponent<CubeManager>().FreakOut = true;
        Trail.SetActive(false);
        GetComponent<StripSpawner>().ResetPlatforms();

        if (Raduis != 12)
        {
            GetComponent<AudioSource>().PlayOneShot(explodeCharge);
            yield return new WaitForSeconds(Random.Range(1.1f, 1.6f));
        }

        PlayerStrip.GetComponent<CubeManager>().FreakOut = false;

        //Take a screenshot on mobile of the game.
        yield return new WaitForEndOfFrame(); // yield for the rendering to duplicate

        // The capture starts 40% up the screen and spans the full width, with height min(width,
        // 60% of height). On a 1080x1920 screen that is y 768 and a 1080 by 1080 square.
        yield return UtilityManager.GetComponent<MobileShareNative>().SaveScreenshot(0, Screen.height * 0.4f, Screen.width, Mathf.Min(Screen.width, Screen.height - Screen.height * 0.4f));

        // The explosion lands within 2 units of the strip on x and z, and between 1 unit below and
        // 2 units above it.
        GameObject SpawnedExplosion = Instantiate(Explosion, new Vector3(PlayerStrip.transform.position.x + Random.Range(-2f, 2f), PlayerStrip.transform.position.y + 2 + Random.Range(-3f, 0f), PlayerStrip.transform.position.z + Random.Range(-2f, 2f)), transform.rotation);
        SpawnedExplosion.GetComponent<PointExplosion>().GameManager = this.gameObject;
        SpawnedExplosion.GetComponent<PointExplosion>().ExplosionForce = 3200;

        SpawnedExplosion.GetComponent<PointExplosion>().ExplosionRaduis = Raduis;
        GetComponent<AudioSource>().PlayOneShot(ExplosionSoundEffects[Random.Range(0, ExplosionSoundEffects.Length)]);

        if (IncreaseScore == true) { MoneyEarned += 1; }

		//if user has purchased the double bits and we have not already done so, recalculate last money earned to 2x.
        if (inAppPurchase.hasPurchasedProduct("Double the Bits") && appliedDoubler == false) {
			MoneyEarned = MoneyEarned*2; // Double the amount they have earned for the round.
			appliedDoubler = true;
		}
        
        // The label shows the final, possibly doubled, amount before it is banked.
        updateMoneyEarned();

		//set last money earned for currency animator

		LastMoneyEarned = MoneyEarned;

		//update player data with new info of this round.
		playerData.trackRoundPlayed(LastMoneyEarned);
		playerData.addToPiggybank(LastMoneyEarned, false);
		playerData.updateCurrency(LastMoneyEarned);
		playerData.checkForNewSkinsUnlocked();
		playerData.SavePlayerState();

		GetComponent<AdvertisementManager>().updateEarningsText();
		
		//Report new Money to leaderboard.
		
		if(MoneyEarned > 0) {

			string Leaderboard = GameServiceManager.GetLeaderboardByName("Total Bits").IOSId;
			
			Leaderboard = GameServiceManager.GetLeaderboardByName("Total Bits").AndroidId;
			
			Social.ReportScore(playerData.playerState.lifetimeCurrencyEarned, Leaderboard, (bool success) =>
			{
				//dont care
			});

		}

        for (int i = 0; i < 9; i++)
        {
            if (PlayerStrip.GetComponent<CubeManager>().Layer[i] != null)
            {
                PlayerStrip.GetComponent<CubeManager>().Layer[i].GetComponent<Strip>().DestroyTimer = 18f;
            }
        }

        yield return new WaitForSeconds(0.03f);

        GameObject.Find("DamagedFlash").GetComponent<DamagedFlash>().TookDamage();

        // Loads the capture taken earlier into the summary image.
        m_SummaryUI[2].GetComponent<RawImage>().texture = UtilityManager.GetComponent<MobileShareNative>().loadSavedScreenshot();

        yield return new WaitForSeconds(2);

        // The watch-ad button stays hidden while the ad cooldown still has seconds left.
        if (playerData.getSecondsRemainingToWatchNextAd() > 0) {
            BtnWatchAdd.SetActive(false);
        }
		else{
            BtnWatchAdd.SetActive(true);
		}
        

        GetComponent<StripSpawner>().ResetPlatforms();
        ScreenManager.GetComponent<ScreenManager>().OpenPanel(AnimatorToOpen);
	
		SummaryCubeDoublerButton.GetComponent<Animator>().SetBool("Disabled", inAppPurchase.hasPurchasedProduct("Double the Bits"));
		SummaryCubeDoublerButton.GetComponent<Animator>().SetBool("Normal", !inAppPurchase.hasPurchasedProduct("Double the Bits"));
			
	}

	/// <summary>
	/// Update starts this when slot 8 of the stack is filled. ChargedCubeReset is set first so
	/// Update does not start it again on the next frame. It is cleared only after resetLayers has
	/// emptied slot 8. The point is counted at once but shown only after the 1.3 s fly-off.
	/// </summary>
	public IEnumerator CreateChargedCube()
	{
		ChargedCubeReset = true;

        MoneyEarned += 1;
        LastMoneyEarned = MoneyEarned;

        // Touches all nine slots, so each one must hold a layer at this point.
        for (int i = 0; i < 9; i++) { PlayerStrip.GetComponent<CubeManager>().Layer[i].GetComponent<Strip>().ChargeCubes = true; }
        yield return new WaitForSeconds(0.6f); // Waits for the last block to get to the right spot.
        PlayerStrip.GetComponent<CubeManager>().resetLayers();
        GetComponent<StripSpawner>().putBackAvailableRandomStrips();
        chargedCubeInstance.GetComponent<CubeFlyOff>().reset();
        // The cube reappears 4.5 units up above the strip, and CubeFlyOff runs its
        // charge-then-rise animation.
        chargedCubeInstance.transform.position = new Vector3(PlayerStrip.transform.position.x, 4.5f, PlayerStrip.transform.position.z);
        chargedCubeInstance.SetActive(true);
		ChargedCubeReset = false;
		GetComponent<AudioSource>().PlayOneShot(m_CubeCharging, 0.66f);
        yield return new WaitForSeconds(1.3f);
        updateMoneyEarned();
        PlayerStrip.GetComponent<CubeManager>().Layer[0].GetComponent<Strip>().stopCharge();
        chargedCubeInstance.SetActive(false);
        GetComponent<AudioSource>().PlayOneShot(PointSound);

	}

	/// <summary>
	/// Counts at most one share per round; ResetGame clears the flag.
	/// </summary>
	public void ShareClicked() 
	{

		if(shareCountedForRound) 
		{
			return; // if the user has already counted a share for this round, dont track this one ,dont call anything
		}

		playerData.trackShare();
		playerData.checkForNewSkinsUnlocked();
		playerData.SavePlayerState();

		shareCountedForRound = true;
	}

    /// <summary>
    /// Writes the money total to both the in-game label and the summary label.
    /// </summary>
    private void updateMoneyEarned()
    {
        ScoreUI[0].GetComponent<TextMeshProUGUI>().text = MoneyEarned + "";
		m_SummaryUI[0].GetComponent<TextMeshProUGUI>().text = MoneyEarned + "";
    }

    /// <summary>
    /// Uses the player's saved guide preference.
    /// </summary>
    public void ResetGame()
    {
        ResetGame(playerData.playerState.showGuides);
    }

	/// <summary>
	/// While NumberOfPlayThroughs is 0, a call only opens the popup and marks the count -1.
	/// Otherwise it starts a round: it resets the spawner, respawns the player strip with the
	/// selected skin, clears the stack, and zeroes the round's money, layers and flags.
	/// </summary>
	public void ResetGame(bool showGuides)
    {
		GetComponent<MainMenuController>().hideMainMenuCube();
		// Guides are forced on while lifetime earnings are 2 or less.
		if(playerData.playerState.lifetimeCurrencyEarned <= 2) {
			showGuides = true;
		}	
		this.showGuides = showGuides;
		
		
		if(playerData.playerState.NumberOfPlayThroughs == 0) {
			playerData.playerState.NumberOfPlayThroughs = -1;
			GetComponent<OpenClosePanel>().OpenClosePopup(OpenCloseAnim);
		} else {

			InputBuffer = 0.25f;
			GetComponent<StripSpawner>().setInitialValues(showGuides);
			GetComponent<StripSpawner>().setPlayerPosition(-1);
			
			SkinDefinition.SkinData skin = GetComponent<SkinManager>().getSkinById(playerData.playerState.SkinSelected);
			GetComponent<StripSpawner>().resetGame(skin);
			GetComponent<StripSpawner>().SpawnPlayerStrip(skin);
			
			PlayerStrip.GetComponent<CubeManager>().resetLayers();
			
			// Counts down in Update only after this round stops, keeping the strip pulled home for
			// two seconds.
			GameResetTimer = 2f;
			GameRunning = true;
			GameHasRan = true;
			shareCountedForRound = false;
			
			MoneyEarned = 0;
			LayersAcquired = 0;
			DirectionToMove = -1;
			GetComponent<StripSpawner>().SpawnTimer = 1.5f;
            appliedDoubler = false;

            GetComponent<StripSpawner>().ResetPlatforms();
            isExploding = false;

            updateMoneyEarned();
			m_ContinueActivated = false;
		}
		
    }

	// Update is called once per frame
	void Update () {

		if(EditorMode == true) {
			return;
		}

        // For GameResetTimer seconds after a round ends, the strip is pulled home and strips are
        // invalidated every frame.
        if (GameRunning == false && GameHasRan == true)
        {
            PositionToMoveTo = StartingPosition;
            GameResetTimer -= Time.deltaTime;
            GetComponent<StripSpawner>().InvalidateStrips();

            if(GameResetTimer <= 0f)
            {
                GameHasRan = false;
            }
        }

		ScoreUI[1].GetComponent<TextMeshProUGUI>().text = LayersAcquired + "";

		m_SummaryUI[1].GetComponent<TextMeshProUGUI>().text = LayersAcquired + "";

        // Nine layers start the charged cube. ChargedCubeReset stops it from restarting every
        // frame while the coroutine waits.
        if (PlayerStrip.GetComponent<CubeManager>().Layer[8] != null && ChargedCubeReset == false) { StartCoroutine(CreateChargedCube()); }

        if (GameRunning == true)
        {
            // Keys map to directions: w is 0, d is 1, s is 2 and a is 3. A press stays in
            // DirectionToMove until a move uses it or a reset clears it.
            if (Input.GetKeyDown("w")) { DirectionToMove = 0; }
            if (Input.GetKeyDown("d")) { DirectionToMove = 1; }
            if (Input.GetKeyDown("s")) { DirectionToMove = 2; }
            if (Input.GetKeyDown("a")) { DirectionToMove = 3; }

        } else {
            DirectionToMove = -1;
            GetComponent<StripSpawner>().setPlayerPosition(-1);
        }

        if(InputBuffer > 0)
        {
            InputBuffer -= Time.deltaTime;
        }

        // Pressing the direction opposite the one the strip is out at (0 and 2, or 1 and 3) sends
        // it home at once.
        if ((PositionAt == 0 && DirectionToMove == 2) || (PositionAt == 1 && DirectionToMove == 3) || (PositionAt == 2 && DirectionToMove == 0) || (PositionAt == 3 && DirectionToMove == 1))
        {
            PositionToMoveTo = StartingPosition;
            OverrideDirection = -1;
            DirectionToMove = -1;

            GetComponent<AudioSource>().PlayOneShot(m_SwipeBackSound);
            PositionAt = -1;

            GetComponent<StripSpawner>().setPlayerPosition(-1);
        }

        // While the strip is out, the latest press is kept as OverrideDirection so it fires as
        // soon as CanMove returns.
        if(PositionAt != -1)
        {
            OverrideDirection = DirectionToMove;
        }
        

        // A move needs a pending direction, CanMove, a running game and an expired input buffer.
        if ((DirectionToMove >= 0 || OverrideDirection >= 0) && CanMove == true && GameRunning == true && InputBuffer <= 0f)
        {
			if(OverrideDirection >= 0) {
				DirectionToMove = OverrideDirection;
			}
			OverrideDirection = -1;
            //Set a new Transform to where we want the player to go.
            MoveToPosition(StripPositions[DirectionToMove]);

        } else {
            if(GameRunning == false || InputBuffer > 0f) {
                DirectionToMove = -1;
                GetComponent<StripSpawner>().setPlayerPosition(-1);
            }

        }

        

		if (PositionToMoveTo != null && PlayerStrip.GetComponent<CubeManager>().InPositionToFreakOut == false)
		{
			// Lerping by deltaTime * smoothFactor closes about that fraction of the gap each
			// frame, giving an ease-out. It pauses while CubeManager is shaking the stack.
			PlayerStrip.transform.position = Vector3.Lerp(PlayerStrip.transform.position, PositionToMoveTo.position, Time.deltaTime * smoothFactor);
		}

        if (PositionToMoveTo != null)
        {
            // Arrival means x and z fall in the same 0.2-unit rounding bin as the target, and the
            // dwell Timer runs only while there. At home this also fires, and SpawnReturnTrail
            // then does nothing if ReturnDirection is already -1.
            if (Mathf.Round(PlayerStrip.transform.position.x * 5) == Mathf.Round(PositionToMoveTo.position.x * 5))
            {
                if (Mathf.Round(PlayerStrip.transform.position.z * 5) == Mathf.Round(PositionToMoveTo.position.z * 5))
                {

                    Timer -= Time.deltaTime;
                    if (Timer <= 0.0f)
                    {
                        PositionToMoveTo = StartingPosition;
						OverrideDirection = -1;
						PositionAt = -1;
						DirectionToMove = -1;
                        SpawnReturnTrail();
                    }
                }
            }
        }

        

        if (PositionToMoveTo != null && PositionToMoveTo == StartingPosition)
        {
            // CanMove returns when x and z divided by 4 round to the same values as the start's.
            // For example, a start x of 0 and a strip x of 1.9 both give 0, so a new move can
            // begin before the strip has fully settled.
            if (Mathf.Round(PlayerStrip.transform.position.x / 4) == Mathf.Round(PositionToMoveTo.position.x / 4))
            {
                if (Mathf.Round(PlayerStrip.transform.position.z / 4) == Mathf.Round(PositionToMoveTo.position.z / 4))
                    {
                          CanMove = true;
                }

            }

        }

        

	}

}
