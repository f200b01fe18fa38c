/*
 * Runs one session of a driving game: it loads saved coins, high score and the equipped car, then
 * scores one point per second while a run is active and drives the fever bonus, revive, game over,
 * mystery box, screenshot and ad flows. Saved values go through ES2 under keys such as "coin",
 * "highScore", "equippedCar" and "purchase?tag=cars". On-screen counters are advanced by
 * coroutines that step the shown number toward the already-updated stored value. startGame sets
 * gameStarted, which gates scoring and challenge progress; gameOver clears it and then offers at
 * most one revive per scene load before the game over panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using GoogleMobileAds.Api;


public class gameManager : MonoBehaviour
{
    /// <summary>
    /// Taken from this same GameObject in Start and left disabled until startGame enables it.
    /// </summary>
    private spawner spawnerScript;
    public Transform _cam;
    /// <summary>
    /// Overwritten in Start with the component on player, as is joyStickScript, so an inspector
    /// value here is replaced.
    /// </summary>
    public playerMovement playerMovementScript;
    public SingleJoystickPlayerController joyStickScript;
    /// <summary>
    /// Gates addScore, the per-second challenge progress, pause handling and hiding the control
    /// tutorial; startGame and revive set it, gameOver clears it.
    /// </summary>
    public bool gameStarted;

    public GameObject player;
    public float scoreMultiplier;
    public int score;
    public TextMeshProUGUI[] scoreLabel;
    public TextMeshProUGUI gameScoreLabel;
    public Transform scoreFx;
    public Transform scoreFxSpawnLoc;
    /// <summary>
    /// Loaded from "highScore" in Start; addScore raises it and saves it as soon as score passes
    /// it.
    /// </summary>
    public int highScore;
    public TextMeshProUGUI highScoreLabel;

    public int coin;
    public Transform coinUIFx;
    public Transform[] coinUIFxSpawnLoc;
    public TextMeshProUGUI[] coinLabel;

    /// <summary>
    /// Counts fever bonuses since the last reset; each bonus is worth four times the new count.
    /// </summary>
    public int feverMultiplier;
    public TextMeshProUGUI feverLabel;
    public fever feverScript;

    public AudioSource _speaker;
    /// <summary>
    /// The latest label animation from giveFeverBonus, kept so resetFeverMultiplier can kill it
    /// mid-play.
    /// </summary>
    private Sequence seq;


    /// <summary>
    /// Audio sources on the bgmusic object; startGame and gameOver swap the volumes of indices 1
    /// and 2 between 0 and 0.08, so at least three sources are needed.
    /// </summary>
    private AudioSource[] bgSpeakers;

    public Transform activePlayerSkin;

    public challengeManager challengeManagerScript;

    /// <summary>
    /// Set when the revive panel is first shown, so a second death in the same scene goes straight
    /// to the game over panel; restartGame reloads the scene and clears it.
    /// </summary>
    public bool revived;

    public AudioClip reviveSfx;
    public GameObject gamePanel;
    public GameObject revivePanel;
    public GameObject gameoverPanel;
    public Image reviveBar;
    public GameObject shopIndicator;
    public GameObject gameoverGift;

    public AudioClip rewardSfx;



    public GameObject controlTut;
    public AudioClip gameStartSfx;

    private Texture2D _screenShot;
    /// <summary>
    /// Car indices set in the inspector; Start leaves them out of buyableLockedCars, so the mystery
    /// box can never award them.
    /// </summary>
    public List<int> adUnlockableCars = new List<int>() { };
    public List<int> buyableLockedCars = new List<int>() { };
    public TextMeshProUGUI resumeLabel;
    public GameObject resumePanel;
    public GameObject mysteryBoxPanel;
    public GameObject mysteryBox;
    public Transform mysteryBoxPos;

    public GameObject mysteryCarBody;
    public AudioClip mysteryRewardSfx;


    public Image shareBtnImage;
    public GameObject shareCanvas;

    public AudioClip highscoreSfx;
    /// <summary>
    /// Set by addScore once a run beats the stored record; the game over and close-revive paths
    /// then punch the high score label.
    /// </summary>
    private bool madeHighscore;
    public bool telbetorSquare;
    public Transform telbetorSquareT;

    public GameObject[] joystickController;

    public BannerView bannerView;
    public InterstitialAd interstitial;
    void Start()
    {
        RequestBanner();
        RequestInterstitial();
        bgSpeakers = bgmusic.instance.GetComponents<AudioSource>();
        if (ES2.Exists("coin"))
        {
            coin = ES2.Load<int>("coin");

            for (int i = 0; i < coinLabel.Length; i++)
            {
                coinLabel[i].text = coin + string.Empty;
            }
        }

        if (ES2.Exists("highScore"))
        {
            highScore = ES2.Load<int>("highScore");
            highScoreLabel.text = highScore + string.Empty;
        }

        // Fills the mystery box pool with car indices 2 to 58; with adUnlockableCars {5, 10} the
        // list gets 55 entries.
        for (int i = 2; i < 59; i++)
        {
            if (adUnlockableCars.Contains(i))
            {
                continue;
            }
            buyableLockedCars.Add(i);
        }

 

        // Child 0 of the player holds one child per car, and a car's number is its child index
        // there and under mysteryCarBody.
        Transform playerBody = player.transform.GetChild(0);
        // Car 1 is used when nothing has been saved yet.
        int carToEquip = 1;
        if (ES2.Exists("equippedCar"))
        {
            carToEquip = ES2.Load<int>("equippedCar");
        }

        List<int> purchasedCars = new List<int>() { };
        // The check uses the bare "purchase" name while the load reads the cars tag within it.
        if (ES2.Exists("purchase"))
        {
            purchasedCars = ES2.LoadList<int>("purchase?tag=cars");
        }

        // A saved car of 0 means pick a random owned car other than 0; Random.Range with ints
        // excludes the upper bound, so every remaining entry can be picked.
        if (carToEquip == 0)
        {
            purchasedCars.Remove(0);
            carToEquip = purchasedCars[Random.Range(0, purchasedCars.Count)];
        }
        // 200 is the price openMysteryBox charges, so the shop indicator and box appear only when
        // the player can pay and carsLeftToBuy finds an unowned buyable car.
        if (coin >= 200)
        {

            if (carsLeftToBuy(purchasedCars))
            {
                shopIndicator.SetActive(true);
                mysteryBoxPanel.SetActive(true);
                // The "mysteryBox" key exists only after the slide-in has played once, so later
                // loads place the box at once; openMysteryBox deletes the key, so the slide-in
                // plays again after a purchase.
                if (ES2.Exists("mysteryBox"))
                {
                    mysteryBox.transform.position = mysteryBoxPos.position;
                }
                else
                {
                    ES2.Save("freeGift", "mysteryBox");
                    // A zero-length DOMoveY snaps the height first, so only the X move animates
                    // after the half-second delay.
                    mysteryBox.transform.DOMoveY(mysteryBoxPos.position.y, 0f);
                    mysteryBox.transform.DOMoveX(mysteryBoxPos.position.x, 0.5f)
                        .SetDelay(0.5f)
                        .SetEase(Ease.OutBack)
                        .OnComplete(() =>
                        {
                            mysteryBox.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 5);
                        });
                }
            }
        }
        playerBody.GetChild(carToEquip).gameObject.SetActive(true);
        activePlayerSkin = playerBody.GetChild(carToEquip);
        // Car 22 hides the player's child 1; openMysteryBox turns that child back on when it
        // equips a new car.
        if (carToEquip == 22)
        {
            player.transform.GetChild(1).gameObject.SetActive(false);
        }
        // Runs every second from one second after load, including before startGame, but addScore
        // ignores the ticks until gameStarted is true.
        InvokeRepeating("addTimeScore", 1, 1);
        spawnerScript = GetComponent<spawner>();
        playerMovementScript = player.GetComponent<playerMovement>();
        joyStickScript = player.GetComponent<SingleJoystickPlayerController>();


    }
    void Update()
    {
        // GameObject.Find only returns active objects, so each block here hides its menu or
        // settings element on the first frame it is found, and the later lookups return null.
        if (GameObject.Find("Canvas/menuPanel/leadersboard") != null)
        {
            if (GameObject.Find("Canvas/menuPanel/leadersboard").active)
            {
                GameObject.Find("Canvas/menuPanel/leadersboard").gameObject.SetActive(false);
            }
        }

        if (GameObject.Find("Canvas/settingPanel/bg/removeads") != null)
        {
            if (GameObject.Find("Canvas/settingPanel/bg/removeads").active)
            {
                // The haptic button is moved onto the remove-ads button's position before that
                // button is hidden.
                GameObject.Find("Canvas/settingPanel/bg/haptic").GetComponent<RectTransform>().anchoredPosition = GameObject.Find("Canvas/settingPanel/bg/removeads").GetComponent<RectTransform>().anchoredPosition;
                GameObject.Find("Canvas/settingPanel/bg/haptic").GetComponent<RectTransform>().localPosition = GameObject.Find("Canvas/settingPanel/bg/removeads").GetComponent<RectTransform>().localPosition;
                GameObject.Find("Canvas/settingPanel/bg/haptic").GetComponent<RectTransform>().position = GameObject.Find("Canvas/settingPanel/bg/removeads").GetComponent<RectTransform>().position;
                
                GameObject.Find("Canvas/settingPanel/bg/haptic").transform.position = GameObject.Find("Canvas/settingPanel/bg/removeads").transform.position;
                GameObject.Find("Canvas/settingPanel/bg/removeads").gameObject.SetActive(false);
            }
        }

        if (GameObject.Find("Canvas/settingPanel/bg/wave") != null)
        {
            if (GameObject.Find("Canvas/settingPanel/bg/wave").active)
            {
                GameObject.Find("Canvas/settingPanel/bg/wave").gameObject.SetActive(false);
            }
        }

        if (GameObject.Find("Canvas/settingPanel/bg/bitcoin") != null)
        {
            if (GameObject.Find("Canvas/settingPanel/bg/bitcoin").active)
            {
                GameObject.Find("Canvas/settingPanel/bg/bitcoin").gameObject.SetActive(false);
            }
        }
        if (GameObject.Find("Canvas/settingPanel/bg/Logo") != null)
        {
            if (GameObject.Find("Canvas/settingPanel/bg/Logo").active)
            {
                GameObject.Find("Canvas/settingPanel/bg/Logo").gameObject.SetActive(false);
            }
        }

        if (GameObject.Find("Canvas/settingPanel/bg/restorepurchase") != null)
        {
            if (GameObject.Find("Canvas/settingPanel/bg/restorepurchase").active)
            {
                GameObject.Find("Canvas/settingPanel/bg/restorepurchase").gameObject.SetActive(false);
            }
        }


        // The first tap of a run hides the control tutorial.
        if (Input.GetMouseButtonDown(0) && gameStarted)
        {
            if (controlTut.activeSelf)
            {
                controlTut.SetActive(false);
            }

        }


    }
    void OnApplicationPause(bool pauseStatus)
    {
        // Outside a run, pausing and resuming the app change nothing here.
        if (gameStarted)
        {
            if (pauseStatus)
            {
                resumePanel.SetActive(true);
                // A zero time scale freezes the run while the app is in the background; resumeGame
                // restores it.
                Time.timeScale = 0;
            }
            else
            {
                StartCoroutine(resumeGame());
            }
        }

    }

    void addTimeScore()
    {

        // One point per tick; addScore drops it unless a run is active.
        StartCoroutine(addScore(1));
        if (gameStarted)
        {
            // Challenge ids 1 and 6 gain one unit for each second of an active run.
            challengeManagerScript.saveProgress(1, 1);
            challengeManagerScript.saveProgress(6, 1);
        }

    }

    public void startGame()
    {
        gameStarted = true;
        spawnerScript.enabled = true;

        // Cross-fades the background music: source 1 is muted and source 2 plays at 0.08, the
        // reverse of gameOver.
        bgSpeakers[1].volume = 0f;
        bgSpeakers[2].volume = 0.08f;
    }



    public void showRewardedAdForRevive()
    {
        // Passes no object to the advert, unlike showRewardedAdForCoins.
        advert.instance.showRewardedAd("revive", null);

    }



    public void revive()
    {
        // Gives three seconds of flashing invincibility so the revived player is not hit again at
        // once.
        StartCoroutine(makeInvincible(3f));

        // The joystick and its UI were turned off by gameOver and come back only when the player
        // steers with it.
        if (playerMovementScript.usingJoystick)
        {
            joyStickScript.enabled = true;
            foreach (GameObject x in joystickController) {
                x.SetActive(true);
            }
        }

        revivePanel.SetActive(false);
        gameoverPanel.SetActive(false);
        gamePanel.SetActive(true);
        gameStarted = true;
        player.SetActive(true);
        player.transform.GetChild(2).GetChild(0).gameObject.SetActive(false);
        player.transform.GetChild(2).GetChild(1).gameObject.SetActive(false);
        // Refills health to 3 and snaps every hp meter icon back to full scale at once.
        playerMovementScript.health = 3;
        for (int x = 0; x < playerMovementScript.hpMeter.childCount; x++)
        {
            playerMovementScript.hpMeter.GetChild(x).DOScale(1, 0);
        }

        feverScript.resetFever();
    }
    public void closeRevive()
    {
        gameoverPanel.SetActive(true);
        revivePanel.SetActive(false);
        if (madeHighscore)
        {
            highScoreLabel.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 1f, 5);
        }
    }
    public IEnumerator gameOver()
    {
        // Called on every game over, but ShowInterstitial shows an ad on only some of those calls.
        ShowInterstitial();

        gameStarted = false;
        player.SetActive(false);
        gameoverGift.SetActive(true);
        if (playerMovementScript.usingJoystick)
        {
            joyStickScript.enabled = false;
            foreach (GameObject x in joystickController)
            {
                x.SetActive(false);
            }
        }

        // Ends an active fever so it does not carry into the revive or the next run.
        if (feverScript.isFever)
        {
            feverScript.toggleFever(false);
        }


        bgSpeakers[1].volume = 0.08f;
        bgSpeakers[2].volume = 0;
        // The interstitial and state changes happen first; one second later the revive offer appears
        // once a run when canRevive allows it, else the game over panel.
        yield return new WaitForSeconds(1f);
        gamePanel.SetActive(false);
        if (!revived && canRevive())
        {
            revived = true;
            revivePanel.SetActive(true);
        }
        else
        {
            showGameOverScreen();
        }
    }
    void showGameOverScreen()
    {
        gameoverPanel.SetActive(true);
        if (madeHighscore)
        {
            highScoreLabel.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 1f, 5);
        }

    }

    bool canRevive()
    {
        // Compares the run's score with the high score as a percentage: score 30 against 120 gives
        // 25, so a revive is offered, while 20 against 120 gives about 16.7 and is refused. A new
        // record passes, since addScore has already raised highScore to equal score.
        return (float)score / highScore * 100 >= 20;

    }
    public void restartGame()
    {
        // Reloading the scene resets every field, including revived, and reruns Start.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public IEnumerator addScore(int amount)
    {
        if (gameStarted)
        {
            // The old value is kept so the game label counts up from it while score already holds
            // the new total.
            int shownScore = score;
            score = score + amount;
      
            // Challenge ids 3 and 8 gain the full amount added.
            challengeManagerScript.saveProgress(3, amount);
            challengeManagerScript.saveProgress(8, amount);
            // These labels jump straight to the new total; only gameScoreLabel counts up.
            foreach (var item in scoreLabel)
            {
                item.text = score + string.Empty;
            }

            if (score > highScore)
            {
                highScore = score;
                ES2.Save(highScore, "highScore");
                madeHighscore = true;
                highScoreLabel.text = highScore + string.Empty;
            }


            // Plain one-point ticks get no floating popup; only bonuses such as fever rewards show
            // "+ amount".
            if (amount != 1)
            {
                Transform scoreLabelFx = PoolBoss.SpawnInPool(scoreFx, scoreFxSpawnLoc.position, Quaternion.identity);
                scoreLabelFx.SetParent(scoreFxSpawnLoc);
                scoreLabelFx.localScale = new Vector3(1, 1, 1);
                scoreLabelFx.GetChild(0).GetComponent<TextMeshProUGUI>().text = "+ " + amount;
            }


            // The tiny wait resumes on a later frame, so the label climbs about one point per
            // frame: a +12 bonus takes roughly twelve frames.
            while (shownScore < score)
            {
                yield return new WaitForSeconds(0.0001f);
                shownScore++;
                gameScoreLabel.text = shownScore + string.Empty;
            }
        }


    }

    public void giveFeverBonus()
    {
        // The count is raised before it is used, so successive bonuses are worth 4, 8 and 12
        // points.
        feverMultiplier++;
        StartCoroutine(addScore(feverMultiplier * 4));
        iOSHapticController.instance.TriggerImpactLight();
        feverLabel.DOFade(1, 0.25f);
        TextMeshProUGUI multiplierLabel = feverLabel.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        multiplierLabel.text = "X" + feverMultiplier;
        // Magenta with a punch, then back to white at unit scale, a quarter second each.
        seq = DOTween.Sequence();
        seq.Append(multiplierLabel.DOColor(Color.magenta, 0.25f));
        seq.Join(multiplierLabel.transform.DOPunchScale(new Vector3(1.3f, 1.3f, 1.3f), 0.25f, 10));
        seq.Append(multiplierLabel.DOColor(Color.white, 0.25f));
        seq.Join(multiplierLabel.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f));

    }

    public void resetFeverMultiplier()
    {
        // A zeroed count makes the next bonus worth 4 points again.
        feverMultiplier = 0;
        if (seq != null)
        {
            seq.Kill();
        }


        feverLabel.transform.GetChild(0).GetComponent<TextMeshProUGUI>().DOFade(0, 0.25f);
        feverLabel.DOFade(0, 0.25f);
    }


    public IEnumerator addCoin(int amount)
    {
        // The stored coin total is updated and saved before any animation, so the full amount is
        // kept even if the count-up is cut short.
        int shownCoins = coin;
        coin = coin + amount;
      
        ES2.Save(coin, "coin");
        challengeManagerScript.saveProgress(2, amount);
        challengeManagerScript.saveProgress(7, amount);
        int activeLoc = 0;
        // The last spawn point active in the hierarchy wins; point 0 is used if none is active.
        for (int i = 0; i < coinUIFxSpawnLoc.Length; i++)
        {
            if (coinUIFxSpawnLoc[i].gameObject.activeInHierarchy)
            {
                activeLoc = i;
            }
        }



        // The "+ amount" popup appears a quarter second after the coins are credited.
        yield return new WaitForSeconds(0.25f);

        Transform coinLabelFx = PoolBoss.SpawnInPool(coinUIFx, coinUIFxSpawnLoc[activeLoc].position, Quaternion.identity);
        coinLabelFx.SetParent(coinUIFxSpawnLoc[activeLoc]);
        coinLabelFx.localScale = new Vector3(1, 1, 1);
        coinLabelFx.GetChild(0).GetComponent<TextMeshProUGUI>().text = "+ " + amount;
        // The labels tick once per 0.01 seconds, so 50 coins take at least half a second to count
        // up.
        while (shownCoins < coin)
        {
            yield return new WaitForSeconds(0.01f);
            shownCoins++;
            foreach (TextMeshProUGUI item in coinLabel)
            {
                item.text = shownCoins + string.Empty;
            }

        }
    }

    public IEnumerator subCoin(int amount)
    {
        int shownCoins = coin;
        coin = coin - amount;
        ES2.Save(coin, "coin");
        // Below the 200-coin mystery box price, the shop indicator is hidden.
        if (coin < 200)
        {
            shopIndicator.SetActive(false);
        }
        int activeLoc = 0;
        for (int i = 0; i < coinUIFxSpawnLoc.Length; i++)
        {
            if (coinUIFxSpawnLoc[i].gameObject.activeInHierarchy)
            {
                activeLoc = i;
            }
        }

        // Unlike addCoin, the "- amount" popup appears at once with no delay.
        Transform coinLabelFx = PoolBoss.SpawnInPool(coinUIFx, coinUIFxSpawnLoc[activeLoc].position, Quaternion.identity);
        coinLabelFx.SetParent(coinUIFxSpawnLoc[activeLoc]);
        coinLabelFx.localScale = new Vector3(1, 1, 1);
        coinLabelFx.GetChild(0).GetComponent<TextMeshProUGUI>().text = "- " + amount;

        while (shownCoins > coin)
        {
            yield return new WaitForSeconds(0.01f);
            shownCoins--;
            foreach (TextMeshProUGUI item in coinLabel)
            {
                item.text = shownCoins + string.Empty;
            }

        }
    }

    public IEnumerator makeInvincible(float delay)
    {
        // The flag is cleared after delay seconds, whatever else happens during the wait.
        playerMovementScript.invincible = true;
        Sequence flashSeq = DOTween.Sequence();
        Material playerMat = activePlayerSkin.GetComponent<MeshRenderer>().material;

        // The two shader floats pulse together and reverse each loop; -1 loops repeats until Kill.
        flashSeq.Append(playerMat.DOFloat(0.8f, "_Alpha", 0.15f));
        flashSeq.Join(playerMat.DOFloat(0.25f, "_MainTexPower", 0.15f));
        flashSeq.SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(delay);
        playerMovementScript.invincible = false;
        flashSeq.Kill();
        // After the flash stops, the material returns to _Alpha 0 and _MainTexPower 1 over a
        // quarter second.
        playerMat.DOFloat(0, "_Alpha", 0.25f);
        playerMat.DOFloat(1, "_MainTexPower", 0.25f);

    }

    public void showRewardedAdForCoins(GameObject coinContainer)
    {
        // The coin container is passed to the advert along with the reward type.
        advert.instance.showRewardedAd("coin", coinContainer);

    }

    public void giftCoins(int amount)
    {
        StartCoroutine(addCoin(amount));
    }

    public void publisher()
    {
    }

    public void rateUs()
    {
    }

    IEnumerator resumeGame()
    {
        // WaitForSecondsRealtime is needed because OnApplicationPause set the time scale to 0, and
        // a scaled wait would never finish.
        resumeLabel.text = "3";
        yield return new WaitForSecondsRealtime(0.5f);
        resumeLabel.text = "2";
        yield return new WaitForSecondsRealtime(0.5f);
        resumeLabel.text = "1";
        yield return new WaitForSecondsRealtime(0.5f);
        Time.timeScale = 1;
        resumePanel.SetActive(false);


    }


    public void openMysteryBox()
    {
        // Deleting the key makes the next Start play the box's slide-in again.
        ES2.Delete("mysteryBox");
        StartCoroutine(subCoin(200));

        // The panel's image is enabled, and both buttons are blocked until the reveal ends, so the
        // box cannot be opened twice during the animation.
        mysteryBoxPanel.GetComponent<Image>().enabled = true;
        mysteryBoxPanel.GetComponent<Button>().interactable = false;
        mysteryBox.transform.GetChild(0).GetComponent<Button>().interactable = false;
        Sequence boxSeq = DOTween.Sequence();
        // The box flies to the centre at double size, shakes and rotates for half a second, then
        // shrinks to nothing before the car is revealed.
        boxSeq.Append(mysteryBox.transform.DOLocalMove(Vector3.zero, 0.25f));
        boxSeq.Join(mysteryBox.transform.DOScale(2f, 0.25f));
        boxSeq.Append(mysteryBox.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 10));
        boxSeq.Join(mysteryBox.transform.DOPunchRotation(new Vector3(0, 0, 5), 0.5f, 10));
        boxSeq.Append(mysteryBox.transform.DOScale(0, 0.25f));
        boxSeq.SetEase(Ease.Linear);
        boxSeq.OnComplete(() =>
        {
            iOSHapticController.instance.TriggerImpactLight();
            Transform playerBody = player.transform.GetChild(0);
            List<int> carsBought = new List<int>() { };
            if (ES2.Exists("purchase?tag=cars"))
            {
                carsBought = ES2.LoadList<int>("purchase?tag=cars");
            }
            // Every body is hidden, and owned cars are pruned from the pool: with pool {2, 3, 4}
            // and owned {3}, the prize is drawn from {2, 4}.
            for (int i = 0; i < playerBody.childCount; i++)
            {
                playerBody.GetChild(i).gameObject.SetActive(false);
                if (carsBought.Contains(i))
                {
                    buyableLockedCars.Remove(i);
                }
            }

            int wonCar = buyableLockedCars[Random.Range(0, buyableLockedCars.Count)];
            // The prize is added to the saved purchase list and equipped at once by saving it as
            // "equippedCar".
            carsBought.Add(wonCar);
            ES2.Save(carsBought, "purchase?tag=cars");

            mysteryCarBody.SetActive(true);
            Transform mysteryBody = mysteryCarBody.transform.GetChild(wonCar);
            mysteryBody.gameObject.SetActive(true);
            mysteryBody.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f, 8);
            playerBody.GetChild(wonCar).gameObject.SetActive(true);
            activePlayerSkin = playerBody.GetChild(wonCar);
            ES2.Save(wonCar, "equippedCar");
            // Turns back on the child that Start hides for car 22.
            player.transform.GetChild(1).gameObject.SetActive(true);
            mysteryBoxPanel.GetComponent<Button>().interactable = true;
            mysteryBox.transform.GetChild(0).GetComponent<Button>().interactable = true;
        });
    }

    public void closeMysteryBox()
    {
        // Hides every prize body, so the next opening shows only its own car.
        for (int i = 0; i < mysteryCarBody.transform.childCount; i++)
        {
            mysteryCarBody.transform.GetChild(i).gameObject.SetActive(false);
        }
        mysteryCarBody.SetActive(false);
        mysteryBoxPanel.SetActive(false);
    }

    public void TakeScreenShot()
    {
        // The share canvas is active only during the render, so its score labels are captured in
        // the picture and then hidden again.
        shareCanvas.SetActive(true);
        shareCanvas.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = highScore + string.Empty;
        shareCanvas.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = score + string.Empty;
        // The camera is moved for the shot and returned to the origin at the end.
        _cam.localPosition = new Vector3(0, 5, 80);
        RenderTexture rt = new RenderTexture(1024, 1024, 24);

        _cam.GetComponent<Camera>().targetTexture = rt;
        _screenShot = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        _cam.GetComponent<Camera>().Render();
        // ReadPixels copies from RenderTexture.active, so the render target must be made active
        // before reading. The camera target and active texture are cleared before the texture is
        // destroyed.
        RenderTexture.active = rt;
        _screenShot.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
        _screenShot.Apply();
        _cam.GetComponent<Camera>().targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        // The captured image becomes the share button's sprite, with its pivot at the bottom-left
        // corner.
        Sprite mysprite = Sprite.Create(_screenShot, new Rect(0, 0, 1024, 1024), new Vector2(0, 0));
        shareBtnImage.sprite = mysprite;
        shareCanvas.SetActive(false);
        _cam.localPosition = Vector3.zero;
    }

    public void share()
    {
    }

    public void showLeadersboard()
    {

    }

    bool carsLeftToBuy(List<int> boughtCars)
    {
        // Returns true on the first buyable car not yet owned, and false for an empty pool.
        foreach (int x in buyableLockedCars)
        {
            if (!boughtCars.Contains(x))
            {
                return true;
            }
        }
        return false;
    }


    public void RequestBanner()
    {
        bannerView = new BannerView("YOUR_BANNER_AD_UNIT_ID", AdSize.Banner, AdPosition.Bottom);
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the banner with the request.
        bannerView.LoadAd(request);
    }

    public void RequestInterstitial()
    {
        // The previous interstitial is destroyed before a new one replaces it, so each request
        // leaves one live ad object.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
        // Add Event Handlers
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        interstitial.OnAdClosed += HandleOnAdClosed;
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// A closed ad triggers a fresh request at once and a failed load one after half a minute, so a
    /// loaded interstitial is normally ready for the next game over.
    /// </summary>
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Invoke("RequestInterstitial", 30);
    }
    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        RequestInterstitial();
    }

    public void ShowInterstitial()
    {
        // The "_c" flag alternates between calls only while an ad is loaded. Since GetInt returns
        // 0 when the key is missing, the first loaded game over only sets the flag, the next one
        // shows the ad, and so on. With no ad loaded, the flag stays as it is.
        if (PlayerPrefs.GetInt("_c") == 1 && interstitial.IsLoaded())
        {
            PlayerPrefs.SetInt("_c", 0);
            interstitial.Show();
            return;
        }
        if (PlayerPrefs.GetInt("_c") == 0 && interstitial.IsLoaded())
        {
            PlayerPrefs.SetInt("_c", 1);
        }
    }
}
