/*
 * Runs the sushi-cat stacking game's menus, store, sound settings, ads, coins and online score
 * services from one MonoBehaviour, with saveLoad as the persisted state that nearly every method
 * reads and then saves. Start loads that state, adjusts the layout for tall screens, applies the
 * audio and background settings, fills the sushi pool and signs in to game services. A round
 * starts in playEvent or RetryBtn and ends in gameOver, which animates the camera, records the
 * best score and two seconds later calls showResultPanel and checkAchieve. Store button index i
 * maps to saved sushi slot i + 5, and refreshAppearSushi turns the placed slots into
 * _rgM.appearSushiList. A one-second Invoke loop switches the reward-ad buttons on a saved
 * 15-minute cooldown.
 */
using UnityEngine;

using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;


using VoxelBusters.DebugPRO;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Internal;
using UnityEngine.UI.Extensions;

/// <summary>
/// Scene-level controller; every serialized reference below must be assigned in the inspector,
/// because the methods use them without null checks.
/// </summary>
public class SushiCatsManager : MonoBehaviour
{

    public Purchaser _iapM;
    public Admob1N1Manager _admobManager;
    public GameObject BGGroup;
    public SaveLoad saveLoad;
    public RailGroupManager _rgM;

    public Transform wasabiTr;
    public Transform domaTr;
    public Transform optionTr;
    public Transform topPanelTr;
    public Transform bestCountIconTr;
    public Transform backBtnTr;
    public Transform placeAllTr;
    public Transform sushiCountIconTr;
    public Transform shopAdBtn;

    public GameObject shopAdBtn_Active;
    public GameObject shopAdbtn_Deactive;
    public GameObject bonusAdBtn;

    public GameObject achieveBtn;

    public GameObject bonusResult;
    public GameObject storebonusResult;

    public GameObject mainPanel;
    public GameObject storePanel;
    public GameObject playPanel;
    public GameObject resultPanel;
    public GameObject buyPopupPanel;
    public GameObject buyFailPanel;
    public GameObject optionPanel;
    public GameObject achievePanel;
    public GameObject backToMainPanel;
    public GameObject resultHidePanel;
    public GameObject resultShowPanel;

    public GameObject mainTitle_kr;
    public GameObject mainTitle_jp;
    public GameObject bgOn, bgOff, musicOn, musicOff, soundOn, soundOff, adremove, adremoved;


    public GameObject bestCountTop;
    public GameObject playGameGroup;
    public GameObject playGameGroupStatic;
    public GameObject gameCam;

    public Text addCointEffectText;

    public GameObject[] purchaseBtn;
    public GameObject[] purchasedBtn;
    public Text resultScore;
    public Text resultCoin;
    public Text resultBestScore;
    public Text topCoin, topBestScore, wasabiScore;
    public AudioSource bgmSound, buttonSound, collisionSound, collisionSound15,
        random_catMeowSound, resultSound;

    public Transform heightLimitTr;
    public Transform defaultPosCam;

    /// <summary>
    /// Shown purchase code does not read this field; PurchaseSushiCat and PurchaseYes set the price
    /// inline.
    /// </summary>
    public int sushiPrice = 1000;
    /// <summary>
    /// Orthographic size that InitCamera restores; Start raises it to 10.5 on tall iPhone screens,
    /// so every later reset uses the adjusted value.
    /// </summary>
    public float oriOrtho = 9.6f;
    public bool gameOverFlag = false;
    /// <summary>
    /// Counter shown in wasabiScore; AddFifteen increments it and FreezeSushi, TempRestart and
    /// RetryBtn reset it to zero.
    /// </summary>
    public int fifteenCount = 0;

    /// <summary>
    /// Store index waiting for the buy confirmation; PurchaseSushiCat sets it once the coins are
    /// enough and PurchaseYes consumes it, then resets it to 0.
    /// </summary>
    public int purchaseProcessSushiNumber = 0;

    public bool musicOnFlag, soundOnFlag, removeAdsFlag, pauseFlag;

    /// <summary>
    /// Incremented before each interstitial check in playEvent and RetryBtn and reset to 0 when the
    /// check passes; starting from 0 it becomes 1, passes, and goes back to 0.
    /// </summary>
    public int interstitialCnt;
    bool adsTimeFlag = false;

    public string leaderboard;

    /// <summary>
    /// Reschedules itself every second through Invoke. The first tick runs in Start, right after
    /// saveLoad.Load().
    /// </summary>
    void refreshSystemTime()
    {
        refreshSystemTimeOnce();
        Invoke("refreshSystemTime", 1.0f);
    }
    /// <summary>
    /// Compares the clock with the saved cooldown end and switches the shop and bonus ad buttons;
    /// the countdown text is only written while the store is open.
    /// </summary>
    void refreshSystemTimeOnce()
    {
        // Negative while the cooldown is still running, so the display uses Mathf.Abs of its
        // parts.
        TimeSpan timeToGo = DateTime.Now - saveLoad.nextAdsTime;

        if (DateTime.Now > saveLoad.nextAdsTime)
        {
            shopAdBtn_Active.SetActive(true);
            shopAdbtn_Deactive.SetActive(false);

            bonusAdBtn.SetActive(true);
        }
        else
        {
            shopAdBtn_Active.SetActive(false);
            shopAdbtn_Deactive.SetActive(true);
            bonusAdBtn.SetActive(false);


            if (storePanel.activeSelf)
            {
                // With 3 minutes 5 seconds left, timeToGo is -00:03:05 and the label reads "3 :
                // 5"; seconds are not zero-padded and the Minutes part drops hours, which a
                // 15-minute cooldown never reaches.
                shopAdbtn_Deactive.transform.GetChild(0).GetComponent<Text>().text = Mathf.Abs(timeToGo.Minutes) + " : " + Mathf.Abs(timeToGo.Seconds);
            }
        }
    }
    /// <summary>
    /// Starts a new 15-minute cooldown, persists it and updates the buttons at once instead of
    /// waiting for the next one-second tick.
    /// </summary>
    void setNextTime()
    {

        saveLoad.nextAdsTime = DateTime.Now.AddMinutes(15f);
        saveLoad.Save();
        refreshSystemTimeOnce();

    }
    #region Aspect_Ratio
    /// <summary>
    /// Finds the smallest n for which x / y times n, rounded to two decimals, equals a whole
    /// number, and returns that number and n as width:height. For 1080x2340 the aspect is about
    /// 0.4615, and n = 13 gives 6.0, so the result is (6, 13).
    /// </summary>
    public static Vector2 GetAspectRatio(int x, int y)
    {
        float aspect = (float)x / y;
        int n = 0;
        do
        {
            // For 1080x2160 the aspect is 0.5; at n = 1 RoundToInt(0.5) gives 0 under banker's
            // rounding, so the loop goes on to n = 2 and returns (1, 2).
            n++;
        } while (Math.Round(aspect * n, 2) != Mathf.RoundToInt(aspect * n));
        return new Vector2((float)Math.Round(aspect * n, 2), n);
    }
    #endregion


    /////////////////////////////////////////////
    public void BGChange()
    {
        // Flips the saved background flag, then updates the background group and both toggle icons
        // from that single value so they cannot drift apart.
        saveLoad.bgOn = !saveLoad.bgOn;
        BGGroup.SetActive(saveLoad.bgOn);
        bgOn.SetActive(saveLoad.bgOn);
        bgOff.SetActive(!saveLoad.bgOn);
        saveLoad.Save();
    }

    /// <summary>
    /// hideResult and showResult swap the two result sub-panels; only one of them is active at a
    /// time.
    /// </summary>
    public void hideResult()
    {
        resultShowPanel.SetActive(false);
        resultHidePanel.SetActive(true);
    }
    public void showResult()
    {

        resultShowPanel.SetActive(true);
        resultHidePanel.SetActive(false);
    }

    /// <summary>
    /// Restores normal game speed whenever the app regains focus, so a time scale changed elsewhere
    /// does not stay in place after switching away.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            Time.timeScale = 1;
        }

    }
    void OnApplicationPause(bool pauseStatus)
    {
    }

    /// <summary>
    /// Builds a share text in Korean, Japanese or the default form from the system language,
    /// appends the shown score, attaches a screenshot and opens the native share sheet, which
    /// reports back to FinishedSharing.
    /// </summary>
    public void ShareScreenShotUsingShareSheet()
    {
        ShareSheet shareSheet = new ShareSheet();
        if (Application.systemLanguage == SystemLanguage.Korean)
            shareSheet.Text = "#NEKOSUSHI #고양이초밥 \nMY SCORE " + resultScore.text;
        else if (Application.systemLanguage == SystemLanguage.Japanese)
            shareSheet.Text = "#NEKOSUSHI #ねこすし \nMY SCORE " + resultScore.text;
        else
            shareSheet.Text = "#NEKOSUSHI \nMY SCORE " + resultScore.text;
        // Take screenshot     
        shareSheet.AttachScreenShot();
        // Set image anchor point to position where touch event occurred
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        // Show share sheet        
        NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);


    }

    /// <summary>
    /// Share-sheet callback; it only logs the result and changes no game state.
    /// </summary>
    private void FinishedSharing(eShareResult _result)
    {
        Debug.Log("Finished sharing");
        Debug.Log("Share Result = " + _result);
    }
    void Start()
    {
        
        // Loading must come before refreshSystemTime, because the first tick reads
        // saveLoad.nextAdsTime.
        Application.targetFrameRate = 60;

        saveLoad.Load();
        refreshSystemTime();

        // A locale of 0 means none has been stored yet; it is set to 1 for Korean and 2 otherwise
        // and saved once, so later runs keep that first choice.
        if (saveLoad.locale == 0)
        {
            if(Application.systemLanguage == SystemLanguage.Korean)
            {
                saveLoad.locale = 1;
            }
            else
            {
                saveLoad.locale = 2;
            }
            saveLoad.Save();
        }
        // The title is chosen directly from the system language on every launch, not from the
        // stored locale; any non-Korean language shows the Japanese title.
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            mainTitle_kr.SetActive(true);
            mainTitle_jp.SetActive(false);
        }
        else
        {
            mainTitle_kr.SetActive(false);
            mainTitle_jp.SetActive(true);
        }
        Vector2 realAspect = GetAspectRatio(Screen.width, Screen.height);
        Debug.Log(realAspect);
        // && binds tighter than ||, so this matches exactly three ratios: 18:37, 1:2 and 6:13,
        // which are screens taller than 16:9.
        if (realAspect.x == 18 && realAspect.y == 37 || realAspect.x == 1 && realAspect.y == 2 || realAspect.x == 6 && realAspect.y == 13)
        {
            domaTr.localScale = new Vector3(0.9f, 0.9f, 0.9f);

            optionTr.localPosition = new Vector3(-389f, optionTr.localPosition.y, optionTr.localPosition.z);

            // On iPhone the top UI also moves down 35 units and the camera zooms out to 10.5;
            // other platforms get only the horizontal shifts.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                wasabiTr.localPosition = new Vector3(wasabiTr.localPosition.x, wasabiTr.localPosition.y - 35f, wasabiTr.localPosition.z);

                topPanelTr.localPosition = new Vector3(-53f, topPanelTr.localPosition.y - 35f, topPanelTr.localPosition.z);
                bestCountIconTr.localPosition = new Vector3(-389f, bestCountIconTr.localPosition.y - 35f, bestCountIconTr.localPosition.z);

                sushiCountIconTr.localPosition = new Vector3(-393.89f, sushiCountIconTr.localPosition.y - 35f, sushiCountIconTr.localPosition.z);

                oriOrtho = 10.5f;
                gameCam.GetComponent<Camera>().orthographicSize = oriOrtho;
            }
            else
            {

                topPanelTr.localPosition = new Vector3(-53f, topPanelTr.localPosition.y, topPanelTr.localPosition.z);
                bestCountIconTr.localPosition = new Vector3(-389f, bestCountIconTr.localPosition.y, bestCountIconTr.localPosition.z);

                sushiCountIconTr.localPosition = new Vector3(-393.89f, sushiCountIconTr.localPosition.y, sushiCountIconTr.localPosition.z);
            }


            backBtnTr.localPosition = new Vector3(-393.53f, backBtnTr.localPosition.y, backBtnTr.localPosition.z);


            placeAllTr.localPosition = new Vector3(303.53f, placeAllTr.localPosition.y, placeAllTr.localPosition.z);


            shopAdBtn.localPosition = new Vector3(-353.89f, shopAdBtn.localPosition.y, shopAdBtn.localPosition.z);

        }

        // Copies the saved settings into the runtime flags and then applies them through the same
        // handlers the option buttons use, so icons and audio match the saved state.
        musicOnFlag = saveLoad.musicOn;
        soundOnFlag = saveLoad.soundOn;
        removeAdsFlag = saveLoad.removeAd;
        musicOnEvent(musicOnFlag);
        // soundOnEvent and refreshAdsBtn both play the button sound when sound is on, so a click
        // can be heard at startup.
        soundOnEvent(soundOnFlag);

        refreshAdsBtn();

        bgOn.SetActive(saveLoad.bgOn);
        bgOff.SetActive(!saveLoad.bgOn);
        BGGroup.SetActive(saveLoad.bgOn);

        topBestScore.text = saveLoad.bestscore.ToString();
        topCoin.text = saveLoad.coin.ToString();

        refreshAppearSushi();


        // Only logs when game services are unavailable; authentication is still attempted below.
        if(!NPBinding.GameServices.IsAvailable())
        {
            Debug.Log("false!!!!!!!!!!!");
        }
        // Authentication runs asynchronously; _curLeaderboard is assigned only inside the success
        // branch, so it stays null after a failed sign-in.
        NPBinding.GameServices.LocalUser.Authenticate((_success, _error) =>
        {
            if (_success)
            {
                Debug.Log("Sign-In Successfully");
                Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
                _curLeaderboard = NPBinding.GameServices.CreateLeaderboardWithGlobalID("Score");
                _curLeaderboard.UserScope = eLeaderboardUserScope.GLOBAL;
            }
            else
                Debug.Log("Sign-In Failed with error " + _error);
        });

        achieveBtn.SetActive(true);


    }

    
    
    /// <summary>
    /// Opens the native achievements view; the close callback only logs, and the error text is
    /// printed only when it is non-empty.
    /// </summary>
    public void ShowAchieveUI()
    {
        GameServices.GameServiceViewClosed _viewCloseDelegate = (_error) =>
        {
            Debug.Log("Achievements view dismissed.");
            if (!string.IsNullOrEmpty(_error))
            {
                Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
            }
        };
        NPBinding.GameServices.ShowAchievementsUI(_viewCloseDelegate);
    }
    /// <summary>
    /// Logging callback for a score report with the same success and failure shape as the lambda in
    /// SendLeaderboardData.
    /// </summary>
    void reportResult(bool success, string error)
    {
        if (success)
        {
            Debug.Log(string.Format("Request to report score to leaderboard with AndroidID= {0} finished successfully.", "Score"));
            Debug.Log(string.Format("New score= {0}.", saveLoad.bestscore));
        }
        else
        {
            Debug.Log(string.Format("Request to report score to leaderboard with AndroidID= {0} failed.", "...."));
            Debug.Log(string.Format("Error= {0}.", error.GetPrintableString()));
        }
    }
    /// <summary>
    /// Posts saveLoad.bestscore, not the last round's score, to the "Score" leaderboard; gameOver
    /// calls it only after a new best has been stored, and RankingEvent calls it each time the
    /// leaderboard opens.
    /// </summary>
    void SendLeaderboardData()
    {
        NPBinding.GameServices.ReportScoreWithGlobalID("Score", saveLoad.bestscore, (_success, _error) =>
        {
            if (_success)
            {
                Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} finished successfully.", "Score"));
                Debug.Log(string.Format("New score= {0}.", saveLoad.bestscore));
            }
            else
            {
                Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} failed.", saveLoad.bestscore));
                Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
            }
        });
    }
    /// <summary>
    /// Set from the Authenticate callback in Start with global user scope.
    /// </summary>
    Leaderboard _curLeaderboard;                                

    /// <summary>
    /// Updates icons and BGM playback and writes saveLoad.musicOn, but does not save to disk and
    /// does not update musicOnFlag; the value is stored by the next saveLoad.Save(), for example in
    /// HideOption.
    /// </summary>
    public void musicOnEvent(bool m_musicOn)
    {
        if (m_musicOn)
        {
            musicOff.SetActive(false);
            musicOn.SetActive(true);
            bgmSound.Play();
        }
        else
        {
            musicOff.SetActive(true);
            musicOn.SetActive(false);
            bgmSound.Stop();
        }
        saveLoad.musicOn = m_musicOn;
    }

    /// <summary>
    /// Unlike musicOnEvent, this also updates soundOnFlag, which every button handler checks before
    /// playing a sound.
    /// </summary>
    public void soundOnEvent(bool m_soundOn)
    {
        if (m_soundOn)
        {
            soundOff.SetActive(false);
            soundOn.SetActive(true);
            buttonSound.Play();

        }
        else
        {
            soundOff.SetActive(true);
            soundOn.SetActive(false);
        }
        saveLoad.soundOn = m_soundOn;
        soundOnFlag = m_soundOn;

    }
    /// <summary>
    /// The cooldown starts before the ad is shown, so closing or failing the ad still uses up the
    /// 15 minutes; with ads removed the coin reward is granted directly.
    /// </summary>
    public void showRewardAd()
    {
        setNextTime();
        if (!removeAdsFlag)
        {
            _admobManager.ShowRewardAd();
        }
        else
        {
            AddCoinReward();
        }
    }
    /// <summary>
    /// Shows either the remove-ads button or its purchased state from removeAdsFlag.
    /// </summary>
    void refreshAdsBtn()
    {

        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        if (removeAdsFlag)
        {

            adremove.SetActive(false);
            adremoved.SetActive(true);

        }
        else
        {
            adremove.SetActive(true);
            adremoved.SetActive(false);
        }
    }
    /// <summary>
    /// Starts the non-consumable remove-ads purchase; the result reaches this class through
    /// purchasedRemoveAds.
    /// </summary>
    public void SetAdRemove()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        _iapM.BuyNonConsumable();

    }
    /// <summary>
    /// Marks ads as removed and adds the 3000-coin bonus; AddCoinPurchase calls saveLoad.Save(),
    /// which also stores removeAd.
    /// </summary>
    public void purchasedRemoveAds()
    {
        removeAdsFlag = true;
        saveLoad.removeAd = removeAdsFlag;
        refreshAdsBtn();
        AddCoinPurchase();
    }
    /// <summary>
    /// Restore is requested only while ads are still active; a restored purchase comes back through
    /// RestoredPurchase.
    /// </summary>
    public void RestoreEvent()
    {

        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        if (!removeAdsFlag)
        {
            _iapM.RestorePurchases();
        }
    }
    /// <summary>
    /// Same flag update as purchasedRemoveAds but without the coin bonus, so a restore does not
    /// grant coins again.
    /// </summary>
    public void RestoredPurchase()
    {
        removeAdsFlag = true;
        saveLoad.removeAd = removeAdsFlag;
        refreshAdsBtn();
    }

    /// <summary>
    /// Reports the stored best score first, then opens the all-time leaderboard UI for the same
    /// "Score" id.
    /// </summary>
    public void RankingEvent()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }

        SendLeaderboardData();
        GameServices.GameServiceViewClosed _viewCloseDelegate = (_error) =>
        {
            Debug.Log(_error);
        };
        NPBinding.GameServices.ShowLeaderboardUIWithGlobalID("Score", eLeaderboardTimeScope.ALL_TIME, _viewCloseDelegate);



    }
    /// <summary>
    /// Callback with the leaderboard load signature; its body is empty.
    /// </summary>
    void OnLoadDone(VoxelBusters.NativePlugins.Score[] _scores, VoxelBusters.NativePlugins.Score _localUserScore, string _error)
    {

    }

    public void tutorialEvent()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }
    }

    /// <summary>
    /// Escape (the Android back button) closes the top-most layer in this priority order; on the
    /// main panel it quits, and during play it toggles the back-to-main confirmation.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (optionPanel.activeSelf)
            {
                HideOption();
            }
            else if (storePanel.activeSelf)
            {
                hideStore();
            }
            else if (resultPanel.activeSelf)
            {
                TempRestart();
            }
            else if (mainPanel.activeSelf)
            {
                Application.Quit();
            }
            else if (backToMainPanel.activeSelf)
            {
                HideBackToMain();
            }
            else
            {
                ShowBackToMain();
            }
        }
    }
    public void ShowOption()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        optionPanel.SetActive(true);
    }

    /// <summary>
    /// Closing the options is where music and sound changes made through musicOnEvent and
    /// soundOnEvent are written to disk.
    /// </summary>
    public void HideOption()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        optionPanel.SetActive(false);
        saveLoad.Save();
    }
    /// <summary>
    /// Places every purchased store sushi and unplaces every other one; button i maps to slot i + 5
    /// because slots 0 to 4 are always in the pool.
    /// </summary>
    public void PlaceAllBtn()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        for (int i = 0; i < purchasedBtn.Length; i++)
        {
            if (saveLoad.sushi_purchased[i + 5])
            {
                saveLoad.sushi_placed[i + 5] = true;
                // Only purchased entries get their flag icon turned on here; icons of unpurchased
                // entries are not changed.
                purchasedBtn[i].transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                saveLoad.sushi_placed[i + 5] = false;
            }
        }
        saveLoad.Save();
    }

    /// <summary>
    /// Only checks that the coins are enough and remembers the choice; coins are deducted in
    /// PurchaseYes after confirmation. Store indexes 0 to 7 cost 1000 and higher ones 2000, so
    /// index 8 (slot 13) costs 2000.
    /// </summary>
    public void PurchaseSushiCat(int catNumber)
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        int price = 0;
        if ( catNumber < 8)
        {
            price = 1000;
        }
        else
        {
            price = 2000;
        }
        if (saveLoad.coin >= price)
        {
            purchaseProcessSushiNumber = catNumber;
            buyPopupPanel.SetActive(true);
        }
        else
        {
            buyFailPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Repeats the price rule from PurchaseSushiCat on the stored index, so both methods must stay
    /// in step if prices change.
    /// </summary>
    public void PurchaseYes()
    {
        if (soundOnFlag)
        {
            random_catMeowSound.Play();
        }
        int price = 0;
        if (purchaseProcessSushiNumber < 8)
        {
            price = 1000;
        }
        else
        {
            price = 2000;
        }
        saveLoad.coin -= price;
        purchaseBtn[purchaseProcessSushiNumber].SetActive(false);
        purchasedBtn[purchaseProcessSushiNumber].SetActive(true);

        // A purchase also places the sushi at once, so it joins the pool at the next
        // refreshAppearSushi.
        saveLoad.sushi_purchased[purchaseProcessSushiNumber + 5] = true;
        saveLoad.sushi_placed[purchaseProcessSushiNumber + 5] = true;
        saveLoad.Save();
        topCoin.text = saveLoad.coin.ToString();
        addCointEffectText.text = "-" + price.ToString();
        addCointEffectText.gameObject.SetActive(true);
        purchasedBtn[purchaseProcessSushiNumber].transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        buyPopupPanel.SetActive(false);
        purchaseProcessSushiNumber = 0;
    }
    public void PurchaseNo()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        buyPopupPanel.SetActive(false);
    }
    public void HideBuyfailPanel()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        buyFailPanel.SetActive(false);
    }

    /// <summary>
    /// The button name must be "FlagBtn" followed by digits: "FlagBtn3" gives 3 + 5 = slot 8. Any
    /// other suffix makes Convert.ToInt32 throw.
    /// </summary>
    public void PlaceSushiCat(GameObject targetObj)
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }

        int slot = Convert.ToInt32(targetObj.name.Replace("FlagBtn", string.Empty)) + 5;
        saveLoad.sushi_placed[slot] = !saveLoad.sushi_placed[slot];
        saveLoad.Save();
        targetObj.transform.GetChild(0).gameObject.SetActive(saveLoad.sushi_placed[slot]);
    }

    /// <summary>
    /// Resets the counter with the special sound and freezes the rail group's sushi; both this and
    /// AddFifteen also call _rgM.AddSushiCount.
    /// </summary>
    public void FreezeSushi()
    {
        fifteenCount = 0;
        if (soundOnFlag)
        {
            collisionSound15.Play();
        }
        wasabiScore.text = fifteenCount.ToString();
        _rgM.FreezeSushi();
        _rgM.AddSushiCount();

    }
    public void AddFifteen()
    {
        fifteenCount++;
        if (soundOnFlag)
        {
            collisionSound.Play();
        }
        wasabiScore.text = fifteenCount.ToString();
        _rgM.AddSushiCount();
    }
    /// <summary>
    /// purchaseBtn and purchasedBtn are treated as parallel arrays over purchaseBtn.Length, and
    /// button i maps to slot i + 5. Purchased entries are switched on here but never switched back
    /// off.
    /// </summary>
    public void showStore()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }

        mainPanel.SetActive(false);
        storePanel.SetActive(true);
        bestCountTop.SetActive(false);
        resultPanel.SetActive(false);

        for (int i = 0; i < purchaseBtn.Length; i++)
        {
            if (saveLoad.sushi_purchased[i + 5])
            {
                purchaseBtn[i].SetActive(false);
                purchasedBtn[i].SetActive(true);

            }
            purchasedBtn[i].transform.GetChild(1).GetChild(0).gameObject.SetActive(saveLoad.sushi_placed[i + 5]);
        }
        // The shop ad button's two inner children show either the normal label or the ads-removed
        // label.
        if (saveLoad.removeAd)
        {
            shopAdBtn_Active.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            shopAdBtn_Active.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
        }
        else
        {

            shopAdBtn_Active.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            shopAdBtn_Active.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
        }
    }
    public void hideStore()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        // An active playGameGroupStatic means the store was opened from the result screen during a
        // session, so closing it returns there instead of the main menu.
        if (playGameGroupStatic.activeSelf)
        {
            storePanel.SetActive(false);
            resultPanel.SetActive(true);

        }
        else
        {
            mainPanel.SetActive(true);
            storePanel.SetActive(false);
            bestCountTop.SetActive(true);
        }
        // Rebuilds the pool so placement changes in the store take effect in the next round.
        refreshAppearSushi();
    }
    /// <summary>
    /// Rebuilds _rgM.appearSushiList from the prefab array, whose indexes match
    /// saveLoad.sushi_placed; indexes 0 to 4 are always included whatever their saved state.
    /// </summary>
    public void refreshAppearSushi()
    {
        _rgM.appearSushiList.Clear();
        for (int i = 0; i < _rgM.sushiPrefabs.Length; i++)
        {
            if (saveLoad.sushi_placed[i] || i < 5)
            {

                // With no extra sushi placed the list has 8 entries: 0, 0, 1, 1, 2, 2, 3, 4.
                _rgM.appearSushiList.Add(_rgM.sushiPrefabs[i]);
                if (i != 3 && i != 4)
                {
                    _rgM.appearSushiList.Add(_rgM.sushiPrefabs[i]);//3,4는 하나만넣고 나머지는 두개씩 넣어서 확률을 높임
                }
            }
        }
    }
    public void playEvent()
    { 
        // When the check passes the counter returns to 0, and there is a 50% chance
        // (Random.Range(0, 2) returns 0 or 1) of showing an interstitial, with pauseFlag set
        // first.
        if ((interstitialCnt += 1) > 0 && !removeAdsFlag)
        {
            interstitialCnt = 0;
            if(UnityEngine.Random.Range(0,2) == 0)
            {
                pauseFlag = true;
                _admobManager.ShowInterstitialAd();
            }

        }

        if (soundOnFlag)
        {
            buttonSound.Play();
        }
        mainPanel.SetActive(false);
        playPanel.SetActive(true);
        playGameGroup.SetActive(true);
        playGameGroupStatic.SetActive(true);



    }
    /// <summary>
    /// Adds a flat 10 coins, saves and shows the "+10" effect text.
    /// </summary>
    public void AddCoinTen()
    {
        if (soundOnFlag)
        {
            random_catMeowSound.Play();
        }
        saveLoad.coin += 10;
        saveLoad.Save();
        topCoin.text = saveLoad.coin.ToString();

        addCointEffectText.text = "+10";
        addCointEffectText.gameObject.SetActive(true);
    }
    /// <summary>
    /// The reward is granted 0.53 seconds later through Invoke, by name, of AddCoinRewardAction.
    /// </summary>
    public void AddCoinReward()
    {
        Invoke("AddCoinRewardAction", 0.53f);
    }
    public void AddCoinRewardAction()
    {
        // Range(5, 36) on ints excludes 36, so the reward is 50 to 350 coins in steps of 10.
        int rewardCoin = UnityEngine.Random.Range(5, 36) * 10;
        // The saved coin total increases at once; the AddCoinCounting components added below are
        // given the step and amount for the shown counters.
        saveLoad.coin += rewardCoin;
        saveLoad.Save();
        topCoin.gameObject.AddComponent<AddCoinCounting>();
        topCoin.GetComponent<AddCoinCounting>().AddUnit = 10;
        topCoin.GetComponent<AddCoinCounting>().AddNumber = rewardCoin;
        // The bonus text appears on the result screen if it is open, otherwise on the store's
        // bonus label.
        if (resultPanel.activeSelf)
        {
            resultCoin.gameObject.AddComponent<AddCoinCounting>();
            resultCoin.GetComponent<AddCoinCounting>().AddUnit = 10;
            resultCoin.GetComponent<AddCoinCounting>().AddNumber = rewardCoin;
            bonusResult.GetComponent<Text>().text = "BONUS +" + rewardCoin;
            bonusResult.SetActive(true);
        }else
        {
            storebonusResult.GetComponent<Text>().text = "BONUS +" + rewardCoin;
            storebonusResult.SetActive(true);
        }
        if (soundOnFlag)
        {
            random_catMeowSound.Play();
        }
    }
    /// <summary>
    /// Fixed 3000-coin bonus for the remove-ads purchase, counted up in steps of 100 and always
    /// shown on the store label.
    /// </summary>
    public void AddCoinPurchase()
    {
        int rewardCoin = 3000;
        saveLoad.coin += rewardCoin;
        saveLoad.Save();
        topCoin.gameObject.AddComponent<AddCoinCounting>();
        topCoin.GetComponent<AddCoinCounting>().AddUnit = 100;
        topCoin.GetComponent<AddCoinCounting>().AddNumber = rewardCoin;
        storebonusResult.GetComponent<Text>().text = "BONUS +" + rewardCoin;
        storebonusResult.SetActive(true);
        if (soundOnFlag)
        {
            random_catMeowSound.Play();
        }
    }

    /// <summary>
    /// Ends the round: the stack group and camera move down over one second while the view zooms
    /// out, the loose stack is slowed, the best score is updated, and the result panel opens after
    /// two seconds, once the tweens are done.
    /// </summary>
    public void gameOver()
    {
        gameOverFlag = true;
        _rgM.gameOver();

        // Example: with the camera at y = 20, gap is 10; the group moves to local y 39.835, the
        // camera to y 10, and the orthographic size grows by 10 over its current value.
        float gap = gameCam.transform.position.y / 2f;
        Debug.Log(gap);
        iTween.MoveTo(playGameGroup, iTween.Hash("y", (gap * 3f) + 9.835f, "islocal", true, "easetype", iTween.EaseType.linear, "time", 1.0f));// notifies we want to use local coordinates

        // animate the actual camera
        iTween.MoveTo(gameCam.gameObject, iTween.Hash("y", gap, "easetype", iTween.EaseType.easeInExpo, "time", 1.0f));

        // The tween calls UpdateOrthographicCameraSize on this object each frame; its start size
        // is read from Camera.main, its end size from gameCam.
        iTween.ValueTo(gameCam.gameObject, iTween.Hash("from", Camera.main.orthographicSize, "to", gap + gameCam.GetComponent<Camera>().orthographicSize, "time", 1f, "easetype", iTween.EaseType.easeInExpo, "onupdate", "UpdateOrthographicCameraSize", "onupdatetarget", this.gameObject));



        // Every body in the stack becomes dynamic with gravity 0.05 and 1/100 of its velocity, so
        // the tower drifts slowly while the view pulls back.
        Rigidbody2D[] stackBodies = _rgM.stackParent.GetComponentsInChildren<Rigidbody2D>();
        for (int i = 0; i < stackBodies.Length; i++)
        {
            stackBodies[i].gravityScale = 0.05f;
            stackBodies[i].velocity = stackBodies[i].velocity / 100f;
            stackBodies[i].bodyType = RigidbodyType2D.Dynamic;
        }

        // Saving and reporting happen only on a new best; a score equal to the best changes
        // nothing.
        if (_rgM.stackCount > saveLoad.bestscore)
        {
            saveLoad.bestscore = _rgM.stackCount;
            SendLeaderboardData();
            saveLoad.Save();
        }
        Invoke("showResultPanel", 2.0f);

    }
    /// <summary>
    /// Stack heights of 50, 100, 200, 500 and 1000 unlock slots 21 to 25 once each, guarded by
    /// sushi_purchased. Example: a first round of 250 unlocks slots 21, 22 and 23 and shows
    /// achievement panel children 4, 3 and 2.
    /// </summary>
    public void checkAchieve()
    {
        int achieveCnt = 0;
        if(_rgM.stackCount >= 50 && !saveLoad.sushi_purchased[21])
        {
            achievePanel.transform.GetChild(4).gameObject.SetActive(true);
            saveLoad.sushi_purchased[21] = true;
            saveLoad.sushi_placed[21] = true;
            // Each unlock reports 100% progress for its achievement id; the callback only logs.
            NPBinding.GameServices.ReportProgressWithGlobalID("Achieve50", 100, (_status, _error) =>
            {
                if (_status)
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} finished successfully.", "Achieve50"));
                }
                else
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} failed.", "Achieve50"));
                    Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
                }
            });
            achieveCnt++;
        }
        if (_rgM.stackCount >= 100 && !saveLoad.sushi_purchased[22])
        {
            achievePanel.transform.GetChild(3).gameObject.SetActive(true);
            saveLoad.sushi_purchased[22] = true;
            saveLoad.sushi_placed[22] = true;
            NPBinding.GameServices.ReportProgressWithGlobalID("Achieve100", 100, (_status, _error) =>
            {
                if (_status)
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} finished successfully.", "Achieve100"));
                }
                else
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} failed.", "Achieve100"));
                    Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
                }
            });
            achieveCnt++;
        }
        if (_rgM.stackCount >= 200 && !saveLoad.sushi_purchased[23])
        {
            achievePanel.transform.GetChild(2).gameObject.SetActive(true);
            saveLoad.sushi_purchased[23] = true;
            saveLoad.sushi_placed[23] = true;
            NPBinding.GameServices.ReportProgressWithGlobalID("Achieve200", 100, (_status, _error) =>
            {
                if (_status)
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} finished successfully.", "Achieve200"));
                }
                else
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} failed.", "Achieve200"));
                    Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
                }
            });
            achieveCnt++;
        }
        if(_rgM.stackCount >= 500 && !saveLoad.sushi_purchased[24])
        {
            achievePanel.transform.GetChild(1).gameObject.SetActive(true);
            saveLoad.sushi_purchased[24] = true;
            saveLoad.sushi_placed[24] = true;
            NPBinding.GameServices.ReportProgressWithGlobalID("Achieve500", 100, (_status, _error) =>
            {
                if (_status)
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} finished successfully.", "Achieve500"));
                }
                else
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} failed.", "Achieve500"));
                    Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
                }
            });
            achieveCnt++;
        }
        if (_rgM.stackCount >= 1000 && !saveLoad.sushi_purchased[25])
        {
            achievePanel.transform.GetChild(0).gameObject.SetActive(true);
            saveLoad.sushi_purchased[25] = true;
            saveLoad.sushi_placed[25] = true;
            NPBinding.GameServices.ReportProgressWithGlobalID("Achieve1000", 100, (_status, _error) =>
            {
                if (_status)
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} finished successfully.", "Achieve1000"));
                }
                else
                {
                    Debug.Log(string.Format("Request to report progress of achievement with GID= {0} failed.", "Achieve1000"));
                    Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
                }
            });
            achieveCnt++;
        }
        // Saves and opens the panel only when at least one achievement was unlocked in this check.
        if(achieveCnt>0) {
            saveLoad.Save();
            achievePanel.SetActive(true);
        }
    }
    /// <summary>
    /// Hides one achievement entry and closes the whole panel only when no child is still active.
    /// </summary>
    public void hideAchieve(GameObject targetObj)
    {
        targetObj.SetActive(false);
        for(int i = 0; i < achievePanel.transform.childCount; i++)
        {
            if (achievePanel.transform.GetChild(i).gameObject.activeSelf)
            {

                return;
            }
        }
        achievePanel.SetActive(false);

    }
    /// <summary>
    /// Invoked two seconds after gameOver.
    /// </summary>
    void showResultPanel()
    {
        if (soundOnFlag)
        {
            resultSound.Play();
        }
        resultScore.text = _rgM.stackCount.ToString();
        // Integer division rounds down to whole tens: a stack of 37 shows 30. This method only
        // sets the text and does not change saveLoad.coin.
        resultCoin.text = (_rgM.stackCount / 10 * 10).ToString();
        resultBestScore.text = saveLoad.bestscore.ToString();
        topBestScore.text = saveLoad.bestscore.ToString();
        resultPanel.SetActive(true);
        // A back-to-main confirmation opened before the round ended is closed so it does not cover
        // the results.
        if (backToMainPanel.activeSelf)
        {
            HideBackToMain();
        }
        // Achievements are checked after the result panel is active, so the achievement panel
        // opens on top of it.
        checkAchieve();
    }
    /// <summary>
    /// Full reset to the main menu: clears both play groups and the counter, resets the camera,
    /// rebuilds the sushi pool and then restarts the rail group, so the new pool is in place before
    /// the restart.
    /// </summary>
    public void TempRestart()
    {
        if (soundOnFlag)
        {
            buttonSound.Play();
        }

        gameOverFlag = false;
        playGameGroup.SetActive(false);
        playGameGroupStatic.SetActive(false);
        resultPanel.SetActive(false);
        mainPanel.SetActive(true);
        bestCountTop.SetActive(true);
        playPanel.SetActive(false);
        fifteenCount = 0;
        wasabiScore.text = fifteenCount.ToString();
        InitCamera();
        refreshAppearSushi();
        _rgM.RetryGame();


    }
    /// <summary>
    /// Raises _rgM.gameOverFlag while the confirmation is shown; HideBackToMain lowers it again.
    /// </summary>
    public void ShowBackToMain()
    {
        _rgM.gameOverFlag = true;
        backToMainPanel.SetActive(true);
    }
    public void BackToMain()
    {

        backToMainPanel.SetActive(false);
        TempRestart();
    }
    public void HideBackToMain()
    {
        _rgM.gameOverFlag = false;
        backToMainPanel.SetActive(false);

    }
    /// <summary>
    /// Restart from the result screen: same interstitial chance as playEvent, but it stays in play,
    /// and playGameGroupStatic remains active.
    /// </summary>
    public void RetryBtn()
    {
        if ((interstitialCnt += 1) > 0 && !removeAdsFlag)
        {
            interstitialCnt = 0;
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                pauseFlag = true;
                _admobManager.ShowInterstitialAd();
            }

        }
        if (soundOnFlag)
        {
            buttonSound.Play();
        }

        gameOverFlag = false;

        playGameGroup.SetActive(true);
        resultPanel.SetActive(false);
        fifteenCount = 0;
        wasabiScore.text = fifteenCount.ToString();
        InitCamera();
        refreshAppearSushi();
        _rgM.RetryGame();

    }
    /// <summary>
    /// Moves the stack group and camera up by the same 6.3 world units over one second, so they
    /// stay aligned.
    /// </summary>
    public void CameraUp()
    {
        iTween.MoveTo(playGameGroup, iTween.Hash("y", playGameGroup.transform.position.y + 6.3f, "time", 1f));
        iTween.MoveTo(gameCam, iTween.Hash("y", gameCam.transform.position.y + 6.3f, "time", 1f));
    }
    /// <summary>
    /// Returns the camera and stack group to their starting positions and restores oriOrtho, which
    /// undoes the gameOver tweens and any CameraUp moves.
    /// </summary>
    public void InitCamera()
    {
        gameCam.transform.position = defaultPosCam.transform.position;
        playGameGroup.transform.position = Vector3.zero;
        gameCam.GetComponent<Camera>().orthographicSize = oriOrtho;


    }

    // this will be called as the animation updates
    void UpdateOrthographicCameraSize(float size)
    {
        // Receives each tweened size from gameOver's ValueTo call, which finds this method by its
        // name.
        gameCam.GetComponent<Camera>().orthographicSize = size;
    }
}
