/*
 * Drives the home screen, levels menu and tutorial through the same host as the level tests. It
 * checks settings restored from PlayerPrefs, the mixer levels, the language and dark switches,
 * sign-in and achievement reports, link buttons, purchases, and the objects kept across loads.
 * Home and Mixer read the HomeMan of the loaded scene, so they only work once Home is loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Home (HomeMan), the levels menu (MainMan, IAPManager), the tutorial (Escape, Tutos), DontDest, DontDoDest.
public class MenuTests : Scene
{
    /// <summary>
    /// Looks up the HomeMan in the current scene.
    /// </summary>
    static HomeMan Home()
    {
        return Find<HomeMan>();
    }

    static float Mixer(string name)
    {
        // The bool that GetFloat returns is thrown away, and only the value read into the out
        // parameter is returned.
        Home().master.GetFloat(name, out float value);
        return value;
    }

    [Fact]
    public void HomeStartsWithTheSavedSettings()
    {
        Start("Lvls");
        // The settings are written while Lvls is loaded and only then is Home loaded, so HomeMan
        // reads them at start: dark on, music and sound at −80, language 1 and From 2.
        PlayerPrefs.SetInt("Dark", 1);
        PlayerPrefs.SetInt("Music", -80);
        PlayerPrefs.SetInt("sfx", -80);
        PlayerPrefs.SetInt("LangState", 1);
        PlayerPrefs.SetInt("From", 2);
        Do("load Home");
        HomeMan hm = Home();
        Assert.Equal("(47,47,47)", Camera.main.backgroundColor.ToString());
        Assert.Equal("(200,200,200)", hm.txts[0].color.ToString());
        Assert.Equal("(200,200,200)", hm.DarkSwImage.color.ToString());
        Assert.Equal(-80, Mixer("Music"));
        Assert.Equal(-80, Mixer("sfxs"));
        Assert.Equal("(168,167,165)", hm.MusicImage.color.ToString());
        Assert.Equal("(168,167,165)", hm.sfxImage.color.ToString());
        Assert.Equal("Oyna", hm.txts[0].text);
        // From 2 makes Home play the slide-out animation and is then reset to 0. With music at −80
        // no music object is made.
        Assert.Equal("LvlsOutAnim", hm.SlideAnim.playing);
        Assert.Null(GameObject.Find("bgs(Clone)"));
        Assert.Equal(0, PlayerPrefs.GetInt("From"));
    }

    [Fact]
    public void OnAFirstStartATurkishSystemPicksTurkish()
    {
        Start("Lvls");
        // The system language is set before Home's first load with no LangState saved, so the
        // Turkish texts are picked and LangState 1 is saved.
        Application.systemLanguage = SystemLanguage.Turkish;
        Do("load Home");
        Assert.Equal("Oyna", Home().txts[0].text);
        Assert.Equal(1, PlayerPrefs.GetInt("LangState"));
    }

    [Fact]
    public void TheMusicObjectIsMadeOnceAndKeptAcrossScenes()
    {
        Start("Home");
        GameObject bgs = GameObject.Find("bgs(Clone)");
        Assert.NotNull(bgs);
        // The object is made on the first Home load, and the same instance survives a round trip
        // through Lvls, with only one copy in the engine's object list.
        Do("load Lvls", "load Home");
        Assert.Same(bgs, GameObject.Find("bgs(Clone)"));
        Assert.Single(Engine.objects.FindAll(go => go.name == "bgs(Clone)"));
    }

    [Fact]
    public void SignedInHomeReportsTheAchievementsOfTheLevelsResults()
    {
        Start("Lvls");
        // With sign-in accepted and logged set, Home reports achievements at start from the saved
        // results. All levels 1 to 24 at 2, plus HexaTurner, report IDs 1, 5 and 9 but not 2.
        Social.accept = true;
        PlayerPrefs.SetInt("logged", 1);
        PlayerPrefs.SetInt("Lvl23", 1);
        for (int i = 1; i <= 24; i++) PlayerPrefs.SetInt("Lvl" + i, 2);
        PlayerPrefs.SetInt("HexaTurner", 1);
        Do("load Home");
        Assert.Equal("logged in", Home().restxt.text);
        Assert.True(Asked("Social.ReportProgress ACHIEVEMENT_ID_1"));
        Assert.True(Asked("Social.ReportProgress ACHIEVEMENT_ID_5"));
        Assert.True(Asked("Social.ReportProgress ACHIEVEMENT_ID_9"));
        Assert.False(Asked("Social.ReportProgress ACHIEVEMENT_ID_2"));
    }

    [Fact]
    public void ThePanelsOpenAndCloseInTurnAndEscapeClosesThemOrQuits()
    {
        Start("Home");
        HomeMan hm = Home();
        // Options and then Info open stacked. Each esc closes the top panel first, and esc quits
        // only when no panel is open.
        Do("OpenCloseOptions");
        Assert.True(hm.OptAnim.gameObject.activeSelf);
        Do("OpenCloseInfo");
        Assert.True(hm.InfoAnim.gameObject.activeSelf);
        Do("esc");
        Assert.False(hm.InfoAnim.gameObject.activeSelf);
        Assert.True(hm.OptAnim.gameObject.activeSelf);
        Do("esc");
        Assert.False(hm.OptAnim.gameObject.activeSelf);
        Assert.False(Asked("Application.Quit"));
        Do("esc");
        Assert.True(Asked("Application.Quit"));
    }

    [Fact]
    public void LangSwitchesTheEightTextsAndKeepsTheChoice()
    {
        Start("Home");
        HomeMan hm = Home();
        // Lang toggles between the two string sets and covers only txts 0 to 7. From the default
        // settings the first press gives the Turkish set and LangState 1, and the second gives
        // English and LangState 2.
        Do("Lang");
        Assert.Equal(hm.strgsTr, System.Array.ConvertAll(hm.txts, t => t.text)[0..8]);
        Assert.Equal(1, PlayerPrefs.GetInt("LangState"));
        Do("Lang");
        Assert.Equal(hm.strgsEng, System.Array.ConvertAll(hm.txts, t => t.text)[0..8]);
        Assert.Equal(2, PlayerPrefs.GetInt("LangState"));
    }

    [Fact]
    public void MusicFadesOutAndInAndSoundTurnsOffAndOn()
    {
        Start("Home");
        // MusicOnf sets the Music mixer to −80, saves it and removes the music object. A second
        // press returns both values to 0 and brings the object back. SfxOnf does the same for sfxs
        // and changes its button colour.
        Do("MusicOnf");
        Assert.Equal(-80, Mixer("Music"));
        Assert.Equal(-80, PlayerPrefs.GetInt("Music"));
        Assert.Null(GameObject.Find("bgs(Clone)"));
        Do("MusicOnf");
        Assert.Equal(0, Mixer("Music"));
        Assert.Equal(0, PlayerPrefs.GetInt("Music"));
        Assert.NotNull(GameObject.Find("bgs(Clone)"));
        Do("SfxOnf");
        Assert.Equal(-80, Mixer("sfxs"));
        Assert.Equal(-80, PlayerPrefs.GetInt("sfx"));
        Assert.Equal("(168,167,165)", Home().sfxImage.color.ToString());
        Do("SfxOnf");
        Assert.Equal(0, Mixer("sfxs"));
        Assert.Equal("(89,89,89)", Home().sfxImage.color.ToString());

        Start("Lvls");
        // When Home starts with only the sound muted, the music object is still made, and muting
        // the music then removes it.
        PlayerPrefs.SetInt("sfx", -80);
        Do("load Home");
        Assert.NotNull(GameObject.Find("bgs(Clone)"));
        Do("MusicOnf");
        Assert.Equal(-80, Mixer("Music"));
        Assert.Null(GameObject.Find("bgs(Clone)"));
    }

    [Fact]
    public void DarkSwitchTurnsDarkModeOnAndOff()
    {
        Start("Home");
        HomeMan hm = Home();
        // DarkSwitch saves Dark 1 and recolours the camera and txts[8], while txts[4] gets a
        // different colour. A second press saves Dark 0 and restores the colours used outside dark
        // mode.
        Do("DarkSwitch");
        Assert.Equal(1, PlayerPrefs.GetInt("Dark"));
        Assert.Equal("(47,47,47)", Camera.main.backgroundColor.ToString());
        Assert.Equal("(200,200,200)", hm.txts[8].color.ToString());
        Assert.NotEqual("(200,200,200)", hm.txts[4].color.ToString());
        Do("DarkSwitch");
        Assert.Equal(0, PlayerPrefs.GetInt("Dark"));
        Assert.Equal("(218,220,220)", Camera.main.backgroundColor.ToString());
        Assert.Equal("(76,76,76)", hm.txts[0].color.ToString());
        Assert.Equal("(88,88,88)", hm.DarkSwImage.color.ToString());
    }

    [Fact]
    public void SignInFailsOrSucceedsThroughTheServiceAndTheHexesEarnHexaTurner()
    {
        Start("Home");
        // With sign-in not accepted, GPlaygames shows "connection failed" on restxt for a while
        // and then clears it. Turning hexes 0 to 7 in order earns HexaTurner even when signed out.
        Assert.Contains("text restxt \"connection failed\" was shown for a while", Do("GPlaygames"));
        Assert.Equal("", Home().restxt.text);
        for (int i = 0; i < 8; i++) Do("TurnnAch " + i);
        Assert.Equal(1, PlayerPrefs.GetInt("HexaTurner"));
        Social.accept = true;
        Do("GPlaygames");
        Assert.Equal("logged in", Home().restxt.text);
        Assert.Equal(1, PlayerPrefs.GetInt("logged"));
        Do("AchUI");
        Assert.True(Asked("Social.ShowAchievementsUI"));
        // A run with repeats and gaps leaves tAch at 0. A full run from 0 to 7 while signed in
        // then reports achievement 9 and sends an analytics event.
        Do("TurnnAch 0", "TurnnAch 0", "TurnnAch 1", "TurnnAch 3");
        Assert.Equal(0, Home().tAch);
        for (int i = 0; i < 8; i++) Do("TurnnAch " + i);
        Assert.True(Asked("Social.ReportProgress ACHIEVEMENT_ID_9"));
        Assert.True(Asked("Analytics.CustomEvent HexaTurner"));
    }

    [Fact]
    public void MailAndLinksOpenTheirAddresses()
    {
        Start("Home");
        // Each button opens its address through Application.OpenURL. In the mail link, spaces are
        // encoded as %20 and the body carries the device model.
        Do("EmailUs", "Eric", "Fb", "Tw", "Rate");
        string mail = Engine.asked.Find(a => a.StartsWith("Application.OpenURL mailto:"));
        Assert.StartsWith("Application.OpenURL mailto:pelvolin@gmail.com?subject=FEEDBACK%2FQUESTION&body=Please%20Enter%20your%20message%20here%0A", mail);
        Assert.Contains("Model%3A%20" + System.Net.WebUtility.UrlEncode(SystemInfo.deviceModel).Replace("+", "%20"), mail);
        Assert.True(Asked("Application.OpenURL http://www.soundimage.org"));
        Assert.True(Asked("Application.OpenURL https://www.facebook.com/pelvolin/"));
        Assert.True(Asked("Application.OpenURL https://twitter.com/belrizo"));
        Assert.True(Asked("Application.OpenURL market://details?id=com.pelvolin.hexaturn"));
    }

    [Fact]
    public void PlayLoadsTheLevelsMenuWhereTheFirstLevelAndTheEndlessModeOpen()
    {
        Start("Home");
        // Play goes to the levels menu and sets From to 2. With no progress saved, level 1 and the
        // endless mode can still be entered.
        Do("LoadLvls");
        Assert.Equal("Lvls", SceneName());
        Assert.Equal(2, PlayerPrefs.GetInt("From"));
        Do("Lvl1");
        Assert.Equal("Lvl1", SceneName());
        Do("load Lvls", "Endless");
        Assert.Equal("Endless", SceneName());
    }

    [Fact]
    public void TheLevelsMenuHidesTheOfferAndABoughtUnlockOpensEveryLevel()
    {
        Start("Lvls");
        IAPManager iap = Find<IAPManager>();
        // On a fresh start the ad-removal button and the purchase panel are hidden and level 2 is
        // locked, so pressing Lvl2 or BuyRAds returns the "can't be pressed" text. Calling the
        // purchase methods directly logs each product ID.
        Assert.False(iap.RemoveAdsButton.activeSelf);
        Assert.False(iap.IAPpnel.activeSelf);
        Assert.False(Find<MainMan>().lvlButtons[1].interactable);
        Assert.StartsWith("Lvl2 can't be pressed now", Do("Lvl2"));
        Assert.StartsWith("BuyRAds can't be pressed now", Do("BuyRAds"));
        iap.BuyRAds();
        iap.BuyRAdsUnlock();
        iap.BuyRAdsUnlockPlus();
        iap.RestorePurchases();
        Assert.Contains("====> BuyProductID:remove_ads", Engine.logged);
        Assert.Contains("====> BuyProductID:remove_ads_unlock", Engine.logged);
        Assert.Contains("====> BuyProductID:remove_ads_unlock_plus", Engine.logged);
        Assert.Contains("====> RestorePurchases", Engine.logged);
        // With unlock 2 saved, reloading the menu makes every level button usable and raises StSq
        // from 4 to 54. A second load leaves it at 54.
        PlayerPrefs.SetInt("unlock", 2);
        PlayerPrefs.SetInt("StSq", 4);
        Do("load Lvls");
        Assert.True(System.Array.TrueForAll(Find<MainMan>().lvlButtons, b => b.interactable));
        Assert.Equal(54, PlayerPrefs.GetInt("StSq"));
        Do("load Lvls");
        Assert.Equal(54, PlayerPrefs.GetInt("StSq"));
        Do("Lvl2");
        Assert.Equal("Lvl2", SceneName());
    }

    [Fact]
    public void TheTutorialGreysInDarkModeAndEscapeLeadsBack()
    {
        Start("Lvls");
        // Dark is saved before the tutorial loads, so the tutorial opens with the dark background
        // and the recoloured text.
        PlayerPrefs.SetInt("Dark", 1);
        Do("load Tutorial");
        Assert.Equal("(47,47,47)", Camera.main.backgroundColor.ToString());
        Assert.Equal("(200,200,200)", Find<Tutos>().txts[2].color.ToString());
        Do("esc");
        Assert.Equal("Lvls", SceneName());
    }

    [Fact]
    public void DontDoDestKeepsItsObjectOverALoadForTwoSeconds()
    {
        Start("Home");
        // The scenes are loaded directly, with three frames each, going from Home to Lvls and back
        // to Home. The SlideSound object from the Lvls load is the same one found in Home.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Lvls", UnityEngine.SceneManagement.LoadSceneMode.Single);
        for (int i = 0; i < 3; i++) Engine.Frame();
        GameObject sound = GameObject.Find("SlideSound");
        UnityEngine.SceneManagement.SceneManager.LoadScene("Home", UnityEngine.SceneManagement.LoadSceneMode.Single);
        for (int i = 0; i < 3; i++) Engine.Frame();
        Assert.Equal("Home", SceneName());
        Assert.Same(sound, GameObject.Find("SlideSound"));
        // After the empty input the object tests false, which is how Unity reports a destroyed
        // object.
        Do("");
        Assert.False(sound);
    }
}
