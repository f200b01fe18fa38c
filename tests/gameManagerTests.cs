using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene through its typed commands, from fresh saves.
public class gameManagerTests
{
    static gameManager load(Action saves = null)
    {
        foreach (string file in new[] { "coin", "highScore", "equippedCar", "purchase", "mysteryBox", "challenge" })
        {
            ES2.Delete(file);
        }
        PlayerPrefs.SetInt("_c", 0);
        Time.timeScale = 1;
        saves?.Invoke();
        Engine.sceneBuilder = game.build;
        SceneManager.LoadScene(0);
        game.frames(game.frameSeconds);
        return game.manager;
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
        Transform car = gm.player.transform.GetChild(0).GetChild(5);
        Assert.True(car.gameObject.activeSelf);
        Assert.Same(car, gm.activePlayerSkin);
        Assert.True(gm.shopIndicator.activeSelf);
        Assert.True(gm.mysteryBoxPanel.activeSelf);
        Assert.True(gm.player.transform.GetChild(1).gameObject.activeSelf);

        gm = load(() => ES2.Save(22, "equippedCar"));
        Assert.False(gm.player.transform.GetChild(1).gameObject.activeSelf);
    }
}
