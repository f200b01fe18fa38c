/*
 * Drives the example host through xUnit facts and checks panels, labels, saved values, music
 * volumes and ad objects after typed commands. Every fact starts in load, which does four things
 * in turn: it wipes the ES2 files and the PlayerPrefs counter, restores the time scale, lets the
 * fact add its own saves, then builds the scene and runs one frame. ES2, PlayerPrefs,
 * Time.timeScale and the ad and music instances are process-wide statics, so the assembly turns
 * test parallelization off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene through its typed commands, from fresh saves.
public class gameManagerTests
{
    static gameManager load(Action saves = null)
    {
        // ES2.Delete of a file name also drops every tag under it, so "challenge" clears
        // "challenge?tag=1" and the rest.
        foreach (string file in new[] { "coin", "highScore", "equippedCar", "purchase", "mysteryBox", "challenge" })
        {
            ES2.Delete(file);
        }
        // The fact on game over expects this counter to be 1 after the first game over and 0 after
        // the next.
        PlayerPrefs.SetInt("_c", 0);
        // A fact that ends while paused would otherwise leave the static time scale at 0 for the
        // next one.
        Time.timeScale = 1;
        // The saves go in before the scene loads, so the manager's Start reads them.
        saves?.Invoke();
        Engine.sceneBuilder = game.build;
        SceneManager.LoadScene(0);
        // This one frame sends Start to every behaviour.
        game.frames(game.frameSeconds);
        return game.manager;
    }

    static void run(params string[] commands)
    {
        foreach (string command in commands)
        {
            game.run(command);
        }
    }

    static string text(Transform t) => t.GetComponent<TextMeshProUGUI>().text;

    // A run that reaches its best score ends; one second later the revive offer shows.
    static gameManager offerRevive()
    {
        gameManager gm = load();
        run("startGame", "addScore 5", "gameOver", "wait 1");
        Assert.True(gm.revivePanel.activeSelf);
        return gm;
    }

    [Fact]
    public void StartRestoresCoinsBestAndCarFromTheSaves()
    {
        gameManager gm = load(() =>
        {
            ES2.Save(250, "coin");
            ES2.Save(40, "highScore");
            ES2.Save(5, "equippedCar");
        });
        Assert.All(gm.coinLabel, l => Assert.Equal("250", l.text));
        Assert.Equal("40", gm.highScoreLabel.text);
        // Car 5 is child 5 of the body, which is the player's child 0; the shadow is child 1.
        Transform car = gm.player.transform.GetChild(0).GetChild(5);
        Assert.True(car.gameObject.activeSelf);
        Assert.Same(car, gm.activePlayerSkin);
        // With 250 saved coins, the shop indicator and the mystery box panel are expected to show.
        Assert.True(gm.shopIndicator.activeSelf);
        Assert.True(gm.mysteryBoxPanel.activeSelf);
        Assert.True(gm.player.transform.GetChild(1).gameObject.activeSelf);

        // Car 22, the ad car, is expected to hide the shadow.
        gm = load(() => ES2.Save(22, "equippedCar"));
        Assert.False(gm.player.transform.GetChild(1).gameObject.activeSelf);
    }

    [Fact]
    public void TickAddsAPointASecondOnlyInARun()
    {
        gameManager gm = load();
        // Time before startGame adds no points.
        run("wait 3");
        Assert.Equal(0, gm.score);
        run("startGame", "wait 3");
        Assert.True(gm.GetComponent<spawner>().enabled);
        // During a run the three music sources are expected at volumes 1, 0 and 0.08, in component
        // order.
        Assert.Equal(new[] { 1, 0, 0.08f }, bgmusic.instance.GetComponents<AudioSource>().Select(s => s.volume));
        Assert.Equal(3, gm.score);
        // The big label is checked only after a further 0.1 s, because it shows its value later
        // than the score.
        run("wait 0.1");
        Assert.Equal("3", gm.gameScoreLabel.text);
        // Challenges 1 and 6 each count the 3 points of the run.
        Assert.Equal(3, ES2.Load<int>("challenge?tag=1"));
        Assert.Equal(3, ES2.Load<int>("challenge?tag=6"));
    }

    [Fact]
    public void UpdateHidesTheDroppedButtonsAndATapInARunHidesTheTutorial()
    {
        gameManager gm = load();
        // Find returns null for an inactive object, so each dropped button must have been hidden
        // by then.
        foreach (string path in new[] { "menuPanel/leadersboard", "settingPanel/bg/removeads", "settingPanel/bg/wave", "settingPanel/bg/bitcoin", "settingPanel/bg/Logo", "settingPanel/bg/restorepurchase" })
        {
            Assert.Null(GameObject.Find("Canvas/" + path));
        }
        Assert.Equal(new Vector2(0, -120), GameObject.Find("Canvas/settingPanel/bg/haptic").GetComponent<RectTransform>().anchoredPosition);
        // A tap before startGame must leave the tutorial shown.
        run("tap");
        Assert.True(gm.controlTut.activeSelf);
        run("startGame", "tap");
        Assert.False(gm.controlTut.activeSelf);
    }

    [Fact]
    public void PauseStopsTimeAndResumeCountsDownInRealTime()
    {
        gameManager gm = load();
        // Three paused seconds add no points and leave the resume panel shown.
        run("startGame", "pause", "wait 3");
        Assert.True(gm.resumePanel.activeSelf);
        Assert.Equal(0, gm.score);
        run("resume");
        // The countdown starts at 3 and runs in real time while the time scale is 0: after 1.4 s
        // the scale is still 0, and after 1.5 s it is back to 1 and the panel is gone.
        Assert.Equal("3", gm.resumeLabel.text);
        run("wait 1.4");
        Assert.Equal(0, Time.timeScale);
        run("wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.False(gm.resumePanel.activeSelf);
    }

    [Fact]
    public void AddScoreSavesTheBestPopsBonusesAndCountsTheBigLabelUp()
    {
        gameManager gm = load();
        // Points given before startGame are ignored.
        run("addScore 8");
        Assert.Equal(0, gm.score);
        // After 2 frames the best and the game-over label already read 8, while the big label has
        // only counted up to 2.
        run("startGame", "addScore 8", "wait 0.04");
        Assert.Equal(8, ES2.Load<int>("highScore"));
        Assert.Equal("8", gm.scoreLabel[0].text);
        Assert.Equal("2", gm.gameScoreLabel.text);
        Assert.Equal("+ 8", text(gm.scoreFxSpawnLoc.GetChild(0).GetChild(0)));
        // A second addScore is expected to leave one popup under scoreFxSpawnLoc, not two.
        run("wait 0.2", "addScore 1", "wait 0.02");
        Assert.Equal("9", gm.gameScoreLabel.text);
        Assert.Equal(1, gm.scoreFxSpawnLoc.childCount);
    }

    [Fact]
    public void FeverBonusGrowsWithTheStreakUntilReset()
    {
        gameManager gm = load();
        // Three bonuses in a row are expected to give 24 points and the label X3.
        run("startGame", "giveFeverBonus", "giveFeverBonus", "giveFeverBonus");
        TextMeshProUGUI multiplier = gm.feverLabel.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        Assert.Equal(24, gm.score);
        Assert.Equal("X3", multiplier.text);
        Assert.Equal(1, gm.feverLabel.color.a);
        // The reset sets the multiplier to 0 and fades both labels to alpha 0; the stub fades at
        // once.
        run("resetFeverMultiplier");
        Assert.Equal(0, gm.feverMultiplier);
        Assert.Equal(0, gm.feverLabel.color.a);
        Assert.Equal(0, multiplier.color.a);
    }

    [Fact]
    public void CoinsAreSavedCountedAndPoppedAtTheShownPlace()
    {
        gameManager gm = load(() => ES2.Save(250, "coin"));
        // Game over shows the game-over panel, so the 30 coins pop at its spawn point, index 1,
        // and 250 + 30 = 280 are saved.
        run("gameOver", "wait 1", "addCoin 30");
        Assert.Equal(280, ES2.Load<int>("coin"));
        // The coin labels are checked only after another second.
        run("wait 1");
        Assert.All(gm.coinLabel, l => Assert.Equal("280", l.text));
        Assert.Equal("+ 30", text(gm.coinUIFxSpawnLoc[1].GetChild(0).GetChild(0)));
        Assert.Equal(0, gm.coinUIFxSpawnLoc[0].childCount);
        Assert.True(gm.shopIndicator.activeSelf);
        // 280 - 130 = 150 is saved, and a second popup becomes child 1 of the same spawn point;
        // with 150 coins the shop indicator hides.
        run("subCoin 130");
        Assert.Equal(150, ES2.Load<int>("coin"));
        Assert.Equal("- 130", text(gm.coinUIFxSpawnLoc[1].GetChild(1).GetChild(0)));
        // Challenges 2 and 7 count the 30 coins earned, not the 130 spent.
        Assert.Equal(new[] { 30, 30 }, new[] { ES2.Load<int>("challenge?tag=2"), ES2.Load<int>("challenge?tag=7") });
        Assert.False(gm.shopIndicator.activeSelf);
    }

    [Fact]
    public void GameOverEndsTheRunAndOffersReviveOnceAtAFifthOfTheBest()
    {
        // With a best of 100, 20 points are a fifth of it, the least score that still brings the
        // revive offer.
        gameManager gm = load(() => ES2.Save(100, "highScore"));
        // With the joystick in use, game over is expected to turn the joystick script and both
        // joystick pieces off.
        gm.playerMovementScript.usingJoystick = true;
        run("startGame", "addScore 20");
        gm.feverScript.toggleFever(true);
        run("gameOver");
        Assert.False(gm.gameStarted || gm.player.activeSelf || gm.joyStickScript.enabled || gm.feverScript.isFever);
        Assert.True(gm.gameoverGift.activeSelf);
        Assert.All(gm.joystickController, j => Assert.False(j.activeSelf));
        // After game over the music volumes are expected at 1, 0.08 and 0, the second and third
        // swapped from the run's.
        Assert.Equal(new[] { 1, 0.08f, 0 }, bgmusic.instance.GetComponents<AudioSource>().Select(s => s.volume));
        Assert.Equal(1, PlayerPrefs.GetInt("_c"));
        // The offer shows after 1 s, not after 0.9 s.
        run("wait 0.9");
        Assert.False(gm.revivePanel.activeSelf);
        run("wait 0.1");
        Assert.True(gm.revivePanel.activeSelf);
        Assert.False(gm.gameoverPanel.activeSelf);
        InterstitialAd shown = gm.interstitial;
        // A second game over in the same scene brings the game-over panel with no offer, resets
        // the counter to 0 and shows the interstitial, which is no longer loaded afterwards.
        run("startGame", "gameOver", "wait 1");
        Assert.True(gm.gameoverPanel.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("_c"));
        Assert.False(shown.IsLoaded());

        gm = load(() => ES2.Save(100, "highScore"));
        // 19 is below a fifth of 100, so no offer comes.
        run("startGame", "addScore 19", "gameOver", "wait 1");
        Assert.True(gm.gameoverPanel.activeSelf);
        Assert.False(gm.revivePanel.activeSelf);
    }

    [Fact]
    public void RevivedByRewardedAdTheRunGoesOnInvincibleForThreeSeconds()
    {
        gameManager gm = offerRevive();
        // The player is set to a damaged state first, so the revive can be seen to restore health
        // 3 and a full-size first heart.
        gm.playerMovementScript.health = 1;
        gm.playerMovementScript.hpMeter.GetChild(0).localScale = new Vector3(0.3f, 0.3f, 0.3f);
        run("showRewardedAdForRevive");
        Assert.True(gm.gamePanel.activeSelf && gm.gameStarted && gm.player.activeSelf);
        Assert.False(gm.revivePanel.activeSelf || gm.gameoverPanel.activeSelf);
        Assert.Equal(3, gm.playerMovementScript.health);
        Assert.Equal(new Vector3(1, 1, 1), gm.playerMovementScript.hpMeter.GetChild(0).localScale);
        // Invincibility lasts 3 s: still on at 2.9 s, off at 3.0 s.
        run("wait 2.9");
        Assert.True(gm.playerMovementScript.invincible);
        run("wait 0.1");
        Assert.False(gm.playerMovementScript.invincible);
    }

    [Fact]
    public void ClosingTheReviveOfferShowsGameOver()
    {
        gameManager gm = offerRevive();
        run("closeRevive");
        Assert.True(gm.gameoverPanel.activeSelf);
        Assert.False(gm.revivePanel.activeSelf);
    }

    [Fact]
    public void RewardedAdForCoinsGiftsTheRewardAndHidesTheGift()
    {
        gameManager gm = load();
        // The ad shown here is kept so it can be shown again below.
        RewardedAd shown = advert.instance.rewardedAd;
        run("showRewardedAdForCoins");
        Assert.Equal(advert.instance.coinReward, ES2.Load<int>("coin"));
        Assert.False(gm.gameoverGift.activeSelf);
        RewardedAd next = advert.instance.rewardedAd;
        // Showing the replaced ad again must not start another request; the current ad stays the
        // one loaded after the first show.
        shown.Show();
        Assert.Same(next, advert.instance.rewardedAd);
    }

    [Fact]
    public void MysteryBoxWinsTheUnownedPoolCarAndEquipsIt()
    {
        // Range(2, 57) gives cars 2 to 58; all are owned except 22, the ad car, and 40, which the
        // box is then expected to give.
        List<int> owned = Enumerable.Range(2, 57).Where(i => i != 22 && i != 40).ToList();
        gameManager gm = load(() =>
        {
            ES2.Save(250, "coin");
            ES2.Save(owned, "purchase?tag=cars");
        });
        run("openMysteryBox");
        // The box takes 250 - 50 = 200 coins and saves car 40 as owned and equipped.
        Assert.Equal(50, ES2.Load<int>("coin"));
        Assert.Equal(owned.Append(40), ES2.LoadList<int>("purchase?tag=cars"));
        Assert.Equal(40, ES2.Load<int>("equippedCar"));
        Assert.True(gm.mysteryCarBody.transform.GetChild(40).gameObject.activeSelf);
        Assert.False(gm.shopIndicator.activeSelf);
        run("closeMysteryBox");
        Assert.False(gm.mysteryBoxPanel.activeSelf || gm.mysteryCarBody.activeSelf || gm.mysteryCarBody.transform.GetChild(40).gameObject.activeSelf);
        // restartGame loads the scene again, so gm now names the old manager, and the new one is
        // read through game.manager.
        run("restartGame", "wait 0.02");
        Assert.Equal(40, game.manager.activePlayerSkin.GetSiblingIndex());
    }

    [Fact]
    public void ScreenShotFillsTheShareImageAndPutsTheCameraBack()
    {
        gameManager gm = load(() => ES2.Save(40, "highScore"));
        // The share canvas is expected to show best 40 and score 7 while the shot is taken, and to
        // be hidden again afterwards.
        run("startGame", "addScore 7", "TakeScreenShot");
        Assert.Equal("40", text(gm.shareCanvas.transform.GetChild(0)));
        Assert.Equal("7", text(gm.shareCanvas.transform.GetChild(1)));
        Sprite sprite = gm.shareBtnImage.sprite;
        // The sprite is expected to cover a 1024 by 1024 texture from its corner, with the camera
        // back at zero and without a target texture.
        Assert.Equal((1024, 1024), (sprite.texture.width, sprite.texture.height));
        Assert.Equal(new Rect(0, 0, 1024, 1024), sprite.rect);
        Assert.Equal(new Vector2(0, 0), sprite.pivot);
        Assert.Equal(Vector3.zero, gm._cam.localPosition);
        Assert.Null(gm._cam.GetComponent<Camera>().targetTexture);
        Assert.False(gm.shareCanvas.activeSelf);
    }

    [Fact]
    public void AdsLoadAtStartAndAClosedInterstitialIsRequestedAgain()
    {
        gameManager gm = load();
        Assert.True(gm.bannerView.IsLoaded() && gm.interstitial.IsLoaded());
        InterstitialAd shown = gm.interstitial;
        // With the counter at 1, ShowInterstitial shows the ad, and a newly loaded one takes its
        // place.
        PlayerPrefs.SetInt("_c", 1);
        run("ShowInterstitial");
        Assert.False(shown.IsLoaded());
        Assert.True(gm.interstitial.IsLoaded());
        InterstitialAd next = gm.interstitial;
        // As with the rewarded ad, showing the old interstitial again must not replace the current
        // one.
        shown.Show();
        Assert.Same(next, gm.interstitial);
    }
}
