/*
 * Drives the whole game through Program.Build and Program.Do. Each test builds a game from a
 * device description plus a fresh temporary folder, sends it command lines, then checks the
 * manager's objects, its save data and the captured console text. Calling Launch again inside a
 * test builds a new game over the same folder, which is how persistence is checked for options,
 * coins, purchases, best score, achievements and ad cooldown. Because xUnit creates a new instance
 * for each test, the folder, the writer and the static purchase answers are fresh every time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine stand-in is one static scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// A new Guid per test instance gives each test its own save folder. Repeated Launch calls
    /// inside one test share it.
    /// </summary>
    string folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid());
    StringWriter output = new StringWriter();
    SushiCatsManager game;

    public GameTests()
    {
        // Replaces the process-wide console writer. Messages that later asserts look for, such as
        // "Leaderboard Score: 42" from NPBinding, are read back from this writer.
        Console.SetOut(output);
        // These answers are static, so they are reset here. Otherwise a test that sets answerPaid
        // or answerOwned would leak into the next one.
        UnityPurchasing.answerPaid = false;
        UnityPurchasing.answerOwned = false;
    }

    /// <summary>
    /// The device text and the folder are split on spaces into arguments. For example,
    /// Launch("1080x2220 Korean IPhonePlayer") passes the resolution, the language, the platform
    /// and the folder as four strings.
    /// </summary>
    void Launch(string device = "1080x1920 English Android")
    {
        game = Program.Build((device + " " + folder).Split(' '));
    }

    void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Do(line);
        }
    }

    void Repeat(int times, string line)
    {
        Do(Enumerable.Repeat(line, times).ToArray());
    }

    /// <summary>
    /// Splitting on the text leaves one more piece than there are matches. Output "x A y A" split
    /// on "A" gives 3 pieces, so the count is 2.
    /// </summary>
    int Count(string text)
    {
        return output.ToString().Split(text).Length - 1;
    }

    [Fact]
    public void Launch_PicksLocaleOnceTitleByLanguageAndTallScreenLayout()
    {
        // On the first launch the locale becomes 1 and stays 1 after the relaunch with English.
        // The title follows the device language: kr for Korean, jp for English.
        Launch("1080x2220 Korean IPhonePlayer");
        Assert.Equal(1, game.saveLoad.locale);
        Assert.True(game.mainTitle_kr.activeSelf);
        Assert.False(game.mainTitle_jp.activeSelf);
        // The tall 1080x2220 screen gives size 10.5 and moves the wasabi and option items. The
        // 1080x1920 screen gives 9.6 and an option x of 0.
        Assert.Equal(10.5f, Camera.main.orthographicSize);
        Assert.Equal(-35f, game.wasabiTr.localPosition.y);
        Assert.Equal(-389f, game.optionTr.localPosition.x);
        Assert.True(game.musicOn.activeSelf && game.soundOn.activeSelf && game.bgOn.activeSelf && game.adremove.activeSelf);
        Assert.Equal("0", game.topCoin.text);
        Assert.Equal("0", game.topBestScore.text);
        Assert.Contains("Sign-In Successfully", output.ToString());
        // Regaining focus after timeScale was set to 0 must bring it back to 1.
        Time.timeScale = 0f;
        FrameLoop.Focus(true);
        Assert.Equal(1f, Time.timeScale);

        Launch("1080x1920 English Android");
        Assert.Equal(1, game.saveLoad.locale);
        Assert.True(game.mainTitle_jp.activeSelf);
        Assert.Equal(9.6f, Camera.main.orthographicSize);
        Assert.Equal(0f, game.optionTr.localPosition.x);
    }

    /// <summary>
    /// Each expected pair is width and height divided by their greatest common divisor. 1080 and
    /// 2220 share 60, giving 18:37. 1080 and 2160 share 1080, giving 1:2. 1080 and 2340 share 180,
    /// giving 6:13. 1080 and 1920 share 120, giving 9:16.
    /// </summary>
    [Theory]
    [InlineData(1080, 2220, 18, 37)]
    [InlineData(1080, 2160, 1, 2)]
    [InlineData(1080, 2340, 6, 13)]
    [InlineData(1080, 1920, 9, 16)]
    public void GetAspectRatio_ReducesToSmallestWholeRatio(int width, int height, float x, float y)
    {
        Vector2 ratio = SushiCatsManager.GetAspectRatio(width, height);
        Assert.Equal(x, ratio.x);
        Assert.Equal(y, ratio.y);
    }

    [Fact]
    public void Options_SurviveRestart()
    {
        Launch();
        // The sound is stopped first, so isPlaying afterwards proves that tutorialEvent played it.
        game.buttonSound.Stop();
        Do("tutorialEvent");
        Assert.True(game.buttonSound.isPlaying);
        Do("ShowOption", "musicOnEvent false", "soundOnEvent false", "BGChange", "HideOption");
        Assert.False(game.optionPanel.activeSelf);

        Launch();
        Assert.True(game.musicOff.activeSelf && game.soundOff.activeSelf && game.bgOff.activeSelf);
        Assert.False(game.BGGroup.activeSelf);
        Assert.False(game.bgmSound.isPlaying);
    }

    [Fact]
    public void Store_PriceBoundaryBuyFailAndPurchase()
    {
        // With 1500 coins, cat 8 is too dear and opens the fail panel. Cat 7 costs 1000, which
        // leaves 500 and shows "-1000".
        Launch();
        game.saveLoad.coin = 1500;
        Do("showStore", "PurchaseSushiCat 8");
        Assert.True(game.buyFailPanel.activeSelf);
        Assert.False(game.buyPopupPanel.activeSelf);
        // PurchaseNo must close the popup without buying, because the following PurchaseSushiCat 7
        // opens it again.
        Do("HideBuyfailPanel", "PurchaseSushiCat 7", "PurchaseNo");
        Assert.False(game.buyFailPanel.activeSelf || game.buyPopupPanel.activeSelf);
        Do("PurchaseSushiCat 7");
        Assert.True(game.buyPopupPanel.activeSelf);
        Do("PurchaseYes");
        Assert.Equal("500", game.topCoin.text);
        Assert.Equal("-1000", game.addCointEffectText.text);
        Assert.True(game.purchasedBtn[7].activeSelf && game.purchasedBtn[7].transform.GetChild(1).GetChild(0).gameObject.activeSelf);
        Assert.False(game.purchaseBtn[7].activeSelf);
        Do("hideStore");
        Assert.True(game.mainPanel.activeSelf && game.bestCountTop.activeSelf);

        Launch();
        Assert.Equal(500, game.saveLoad.coin);
        // Store button 7 is saved as entry 12. A purchase both buys and places the cat.
        Assert.True(game.saveLoad.sushi_purchased[12] && game.saveLoad.sushi_placed[12]);
    }

    [Fact]
    public void Placement_TogglesSlotAndPoolWeights()
    {
        Launch();
        // The starting pool holds prefabs 0 to 4, with the first three twice each.
        Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 4 }, game._rgM.appearSushiList.Select(s => Array.IndexOf(game._rgM.sushiPrefabs, s)));
        game.saveLoad.sushi_purchased[8] = true;
        // FlagBtn3 toggles save entry 8. After hideStore the placed cat appears twice in the pool.
        Do("showStore", "PlaceSushiCat FlagBtn3");
        Assert.True(game.saveLoad.sushi_placed[8]);
        Assert.True(GameObject.Find("check3").activeSelf);
        Do("hideStore");
        Assert.Equal(2, game._rgM.appearSushiList.Count(s => s == game._rgM.sushiPrefabs[8]));
        Do("showStore", "PlaceSushiCat FlagBtn3");
        Assert.False(game.saveLoad.sushi_placed[8]);
        game.saveLoad.sushi_placed[9] = true;
        // Entry 9 was marked placed without being bought. After PlaceAllBtn the bought entry 8 is
        // placed and entry 9 is not.
        Do("PlaceAllBtn");
        Assert.True(game.saveLoad.sushi_placed[8]);
        Assert.False(game.saveLoad.sushi_placed[9]);
    }

    [Fact]
    public void RewardAd_AddsCoinsAndSavesCooldown()
    {
        Launch();
        Do("showRewardAd", "wait 2");
        int reward = game.saveLoad.coin;
        // The reward lies between 50 and 350. The coins start at 0, so the coin total equals the
        // reward.
        Assert.InRange(reward, 50, 350);
        Assert.Equal(reward.ToString(), game.topCoin.text);
        Assert.Equal("BONUS +" + reward, game.storebonusResult.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Contains("Rewarded ad: reward earned.", output.ToString());
        Assert.False(game.bonusAdBtn.activeSelf || game.shopAdBtn_Active.activeSelf);
        Do("showStore", "wait 1");
        Assert.Matches(@"^14 : \d+$", game.shopAdbtn_Deactive.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);

        // After a relaunch the buttons stay hidden and the reward is not granted again. They come
        // back only once nextAdsTime is moved to now and time passes.
        Launch();
        Assert.False(game.bonusAdBtn.activeSelf || game.shopAdBtn_Active.activeSelf);
        Do("wait 1.1");
        Assert.Equal(reward, game.saveLoad.coin);
        Assert.False(game.bonusAdBtn.activeSelf);
        game.saveLoad.nextAdsTime = DateTime.Now;
        Do("wait 1.1");
        Assert.True(game.bonusAdBtn.activeSelf && game.shopAdBtn_Active.activeSelf);
    }

    [Fact]
    public void RewardAd_AdFreeSkipsAdAndResultCoinsCountUp()
    {
        Launch();
        // Ad-free, the reward arrives with no ad logged. With the result panel open, the result
        // coins rise from 40 by the reward.
        game.removeAdsFlag = true;
        game.resultPanel.SetActive(true);
        game.resultCoin.text = "40";
        Do("showRewardAd", "wait 2");
        int reward = game.saveLoad.coin;
        Assert.InRange(reward, 50, 350);
        Assert.Equal((40 + reward).ToString(), game.resultCoin.text);
        Assert.Equal("BONUS +" + reward, game.bonusResult.GetComponent<UnityEngine.UI.Text>().text);
        Assert.DoesNotContain("Rewarded ad", output.ToString());
    }

    [Fact]
    public void Interstitial_OnCoinFlipNeverWhenAdFree()
    {
        Launch();
        game.removeAdsFlag = true;
        // While ad-free, twenty plays and retries never pause for an interstitial. With ads on,
        // twenty plays are enough for one to show.
        Repeat(20, "playEvent");
        Repeat(20, "RetryBtn");
        Assert.False(game.pauseFlag);
        Assert.DoesNotContain("Interstitial ad closed.", output.ToString());
        game.removeAdsFlag = false;
        Repeat(20, "playEvent");
        Assert.True(game.pauseFlag);
        Assert.Contains("Interstitial ad closed.", output.ToString());
    }

    [Fact]
    public void RemoveAds_UnpaidChangesNothingPaidIsAdFreeWithCoins()
    {
        Launch();
        // By default the purchase stub answers unpaid, so nothing may change: no flag, no coins,
        // and the buy button stays visible.
        Do("SetAdRemove");
        Assert.Contains("Purchase failed", output.ToString());
        Assert.False(game.removeAdsFlag);
        Assert.Equal(0, game.saveLoad.coin);
        Assert.True(game.adremove.activeSelf);

        UnityPurchasing.answerPaid = true;
        Do("SetAdRemove");
        Assert.True(game.removeAdsFlag && game.adremoved.activeSelf);
        Assert.False(game.adremove.activeSelf);
        // A paid removal shows 100 at once and 3000 after a second. The relaunch proves that the
        // 3000 coins and the flag were saved.
        Assert.Equal("100", game.topCoin.text);
        Do("wait 1");
        Assert.Equal("3000", game.topCoin.text);

        Launch();
        Assert.True(game.removeAdsFlag && game.adremoved.activeSelf);
        Assert.Equal(3000, game.saveLoad.coin);
    }

    [Fact]
    public void Restore_OwnedIsAdFreeWithoutCoinsAndAsksOnlyWhileAdsOn()
    {
        Launch();
        // The first restore finds nothing owned. Of the next two, only the first asks, because the
        // game is then already ad-free, which gives two "Restoring purchases." lines in all.
        Do("RestoreEvent");
        Assert.False(game.removeAdsFlag);
        UnityPurchasing.answerOwned = true;
        Do("RestoreEvent", "RestoreEvent");
        Assert.True(game.removeAdsFlag && game.adremoved.activeSelf);
        Assert.Equal(0, game.saveLoad.coin);
        Assert.Equal(2, Count("Restoring purchases."));
    }

    [Fact]
    public void Play_StacksFreezesAddsTenCoinsAndRaisesCamera()
    {
        Launch();
        Do("playEvent");
        Assert.False(game.mainPanel.activeSelf);
        Assert.True(game.playPanel.activeSelf && game.playGameGroup.activeSelf && game.playGameGroupStatic.activeSelf);
        // Fourteen adds show 14 wasabi. FreezeSushi clears that counter, leaves 15 bodies with the
        // lower 14 kinematic, and adds 10 coins.
        Repeat(14, "AddFifteen");
        Assert.Equal("14", game.wasabiScore.text);
        Do("FreezeSushi");
        Assert.Equal("0", game.wasabiScore.text);
        Assert.Equal(15, game._rgM.stackCount);
        Rigidbody2D[] bodies = game._rgM.stackParent.GetComponentsInChildren<Rigidbody2D>();
        Assert.Equal(15, bodies.Length);
        Assert.All(bodies.Take(14), b => Assert.Equal(RigidbodyType2D.Kinematic, b.bodyType));
        Assert.Equal(10, game.saveLoad.coin);
        Assert.Equal("+10", game.addCointEffectText.text);
        // After CameraUp and a wait, the camera and the play group must sit at the same height.
        Do("CameraUp", "wait 1.1");
        Assert.Equal(6.3f, Camera.main.transform.position.y, 3);
        Assert.Equal(6.3f, game.playGameGroup.transform.position.y, 3);
    }

    [Fact]
    public void GameOver_ResultAndBestScoreOnlyWhenBeaten()
    {
        Launch();
        Do("playEvent");
        Repeat(12, "AddFifteen");
        // Game over makes every body dynamic. The result panel is hidden 0.5 s later and shown
        // after 2 s more.
        Do("CameraUp", "wait 1.1", "gameOver", "wait 0.5");
        Assert.All(game._rgM.stackParent.GetComponentsInChildren<Rigidbody2D>(), b => Assert.Equal(RigidbodyType2D.Dynamic, b.bodyType));
        Assert.False(game.resultPanel.activeSelf);
        Do("wait 2");
        Assert.True(game.resultPanel.activeSelf);
        // The round scores 12, which beats the best of 0, so the best becomes 12.
        Assert.Equal(new[] { "12", "10", "12" }, new[] { game.resultScore.text, game.resultCoin.text, game.resultBestScore.text });
        Assert.Equal(3.15f, Camera.main.transform.position.y, 3);
        Assert.Equal(12.75f, Camera.main.orthographicSize, 3);
        Do("hideResult");
        Assert.True(game.resultHidePanel.activeSelf && !game.resultShowPanel.activeSelf);
        Do("showResult", "showStore", "hideStore");
        Assert.True(game.resultPanel.activeSelf && game.resultShowPanel.activeSelf);

        // Retry empties the stack and restores size 9.6. The second round scores only 5, so the
        // best stays 12 and "New score= 12." is logged just once.
        Do("RetryBtn");
        Assert.False(game.resultPanel.activeSelf);
        Assert.Equal(0, game._rgM.stackParent.childCount);
        Assert.Equal(9.6f, Camera.main.orthographicSize);
        Repeat(5, "AddFifteen");
        Do("gameOver", "wait 3");
        Assert.Equal(new[] { "5", "12" }, new[] { game.resultScore.text, game.resultBestScore.text });
        Assert.Equal(1, Count("New score= 12."));
        Do("TempRestart");
        Assert.True(game.mainPanel.activeSelf && !game.playGameGroupStatic.activeSelf && !game.resultPanel.activeSelf);

        Launch();
        Assert.Equal("12", game.topBestScore.text);
    }

    [Fact]
    public void Achievements_UnlockOncePerSave()
    {
        Launch();
        game._rgM.stackCount = 100;
        Do("checkAchieve");
        Assert.True(game.achievePanel.activeSelf);
        // At a stack of 100, only the last two of the five achievement children show. Cat 22 is
        // bought and cat 21 placed, while cat 23 stays locked.
        Assert.Equal(new[] { false, false, false, true, true }, Enumerable.Range(0, 5).Select(i => game.achievePanel.transform.GetChild(i).gameObject.activeSelf));
        Assert.True(game.saveLoad.sushi_purchased[22] && game.saveLoad.sushi_placed[21] && !game.saveLoad.sushi_purchased[23]);
        // The panel stays open until the last shown achievement, achieve3, is hidden.
        Do("hideAchieve achieve4");
        Assert.True(game.achievePanel.activeSelf);
        Do("hideAchieve achieve3");
        Assert.False(game.achievePanel.activeSelf);
        Do("ShowAchieveUI");
        Assert.Contains("Achievement Achieve100: 100%", output.ToString());

        // In the same save, reaching 100 again shows no panel.
        Launch();
        game._rgM.stackCount = 100;
        Do("checkAchieve");
        Assert.False(game.achievePanel.activeSelf);
    }

    [Fact]
    public void Ranking_ReportsBestScoreAndShowsLeaderboard()
    {
        Launch();
        game.saveLoad.bestscore = 42;
        // The text appears only if the score was reported under "Score" before the view opened,
        // since NPBinding prints the stored score when the leaderboard is shown.
        Do("RankingEvent");
        Assert.Contains("Leaderboard Score: 42", output.ToString());
    }

    [Fact]
    public void Share_TextByLanguageWithScreenshot()
    {
        Launch("1080x1920 Japanese Android");
        game.resultScore.text = "12";
        // The "[screenshot]" suffix means AttachScreenShot was called. "CLOSED" is the result that
        // NPBinding's Sharing passes back.
        Do("ShareScreenShotUsingShareSheet");
        Assert.Contains("Share view: #NEKOSUSHI #ねこすし \nMY SCORE 12 [screenshot]", output.ToString());
        Assert.Contains("Share Result = CLOSED", output.ToString());
    }

    [Fact]
    public void Escape_ClosesInPriorityOrder()
    {
        Launch();
        // Escape closes the topmost layer first. Options close before the store, and the store
        // returns to main.
        Do("ShowOption", "showStore", "escape");
        Assert.False(game.optionPanel.activeSelf);
        Assert.True(game.storePanel.activeSelf);
        Do("escape");
        Assert.True(game.mainPanel.activeSelf && !game.storePanel.activeSelf);
        // During play, escape opens the back-to-main panel and sets gameOverFlag. A second escape
        // closes the panel and clears the flag.
        Do("playEvent", "escape");
        Assert.True(game.backToMainPanel.activeSelf && game._rgM.gameOverFlag);
        Do("escape");
        Assert.False(game.backToMainPanel.activeSelf || game._rgM.gameOverFlag);
        Do("ShowBackToMain", "BackToMain");
        Assert.True(game.mainPanel.activeSelf && !game.backToMainPanel.activeSelf && !game.playPanel.activeSelf);
        // From the result panel escape returns to main. Only on the main panel does escape set
        // FrameLoop.quit.
        Do("playEvent", "gameOver", "wait 3", "escape");
        Assert.True(game.mainPanel.activeSelf && !game.resultPanel.activeSelf);
        Assert.False(FrameLoop.quit);
        Do("escape");
        Assert.True(FrameLoop.quit);
    }
}
