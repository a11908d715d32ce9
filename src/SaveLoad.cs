/*
 * Holds the player's saved state in public fields and moves it to and from PlayerPrefs. Load reads
 * every key, using defaults on a first run, and Save writes them all and flushes. Bools are stored
 * as 1 or 0. Each of the 26 sushi slots has its own pair of keys, for example sushi_purchased3 and
 * sushi_placed3.
 */
using UnityEngine;
using System;

public class SaveLoad : MonoBehaviour
{
    public int coin, bestscore, locale;
    public bool musicOn, soundOn, bgOn, removeAd;
    public bool[] sushi_purchased = new bool[26];
    public bool[] sushi_placed = new bool[26];
    public DateTime nextAdsTime;

    public void Load()
    {
        coin = PlayerPrefs.GetInt("coin", 0);
        bestscore = PlayerPrefs.GetInt("bestscore", 0);
        // locale 0 means unset; SushiCatsManager picks it on the first run.
        locale = PlayerPrefs.GetInt("locale", 0);
        musicOn = PlayerPrefs.GetInt("musicOn", 1) == 1;
        soundOn = PlayerPrefs.GetInt("soundOn", 1) == 1;
        bgOn = PlayerPrefs.GetInt("bgOn", 1) == 1;
        removeAd = PlayerPrefs.GetInt("removeAd", 0) == 1;
        for (int i = 0; i < sushi_purchased.Length; i++)
        {
            sushi_purchased[i] = PlayerPrefs.GetInt("sushi_purchased" + i, 0) == 1;
            sushi_placed[i] = PlayerPrefs.GetInt("sushi_placed" + i, 0) == 1;
        }
        // Without a saved time the cooldown is over.
        nextAdsTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("nextAdsTime", "0")));
    }

    public void Save()
    {
        PlayerPrefs.SetInt("coin", coin);
        PlayerPrefs.SetInt("bestscore", bestscore);
        PlayerPrefs.SetInt("locale", locale);
        PlayerPrefs.SetInt("musicOn", musicOn ? 1 : 0);
        PlayerPrefs.SetInt("soundOn", soundOn ? 1 : 0);
        PlayerPrefs.SetInt("bgOn", bgOn ? 1 : 0);
        PlayerPrefs.SetInt("removeAd", removeAd ? 1 : 0);
        for (int i = 0; i < sushi_purchased.Length; i++)
        {
            PlayerPrefs.SetInt("sushi_purchased" + i, sushi_purchased[i] ? 1 : 0);
            PlayerPrefs.SetInt("sushi_placed" + i, sushi_placed[i] ? 1 : 0);
        }
        // ToBinary keeps the DateTime's kind, so Load gets back the same local or UTC time.
        PlayerPrefs.SetString("nextAdsTime", nextAdsTime.ToBinary().ToString());
        PlayerPrefs.Save();
    }
}
