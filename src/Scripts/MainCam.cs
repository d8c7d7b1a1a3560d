/*
 * Moves and zooms a Unity camera to bring each level in and out, and handles restarts, menu and
 * level changes, screen shake, background colour and achievement counters. Awake chooses zoom
 * sizes from the screen aspect and reads the "From" flag in PlayerPrefs to decide whether the
 * level opens with an entry slide. The entry path is Invoke GoonOff, then StartSlide. The exit
 * path is MainMenu or NextLvl, then EndSlide, then OutSlide, and OutSlide calls LoadingLvl only
 * when tomenu is set. The sliding flag, the signed smoothTime and sceneName are shared state set
 * by the public methods before the slide coroutines read them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;

public class MainCam : MonoBehaviour
{
    //Shake
    private float shakeIntensity = 0.15f;
    /// <summary>
    /// Subtracted from the shake intensity once per frame, so a shake starting at 0.15 lasts about
    /// ten frames.
    /// </summary>
    private float shakeDecay = 0.015f;
    private Transform tra;
    private Vector3 OriginalPos;
    private Quaternion OriginalRot;
    private bool isShakeRunning = false;
    private bool shakePosition = true;
    private bool shakeRotation = false;
    
    //Slide 
    private Camera cam;
    /// <summary>
    /// Zoomed-in orthographic size that StartSlide shrinks to; targOthrOut below is the size
    /// OutSlide grows to before moving sideways.
    /// </summary>
    private float targOthr;
    private float targOthrOut;
    public string nextLvlName;
    private string sceneName;
    /// <summary>
    /// StartSlide uses this as the SmoothDamp time. OutSlide uses it as a signed speed whose sign
    /// picks the exit direction, and multiplies it by 1.18 every frame. MainMenu and NextLvl
    /// overwrite it first.
    /// </summary>
    public float smoothTime = 0.28f;
    private Vector3 velocity = Vector3.zero;
    private bool lowAsp;

    private bool goon;
    private bool goof;
    private bool sliding;
    private bool tomenu;

    /// <summary>
    /// Number of Escape presses since the last ClearT reset; CheckExit reads it to choose between
    /// menu and quit.
    /// </summary>
    private float count;
    private float asp;
    private Vector3 target;

    //Text
    public GameObject lvlText;

    //Buttons
    public Animation buttons;

    //Res
    public GameObject realRes;
    public GameObject dubRes;

    //endlessmode
    public bool endls;

    //n_lvls  (Toggle Bgr)
    public bool tpLvl;
    /// <summary>
    /// Sprites that Tpsrss recolours to the dark background when CamCol(true) runs with tpLvl set.
    /// </summary>
    public SpriteRenderer[] tpSrs;


    private AudioSource ShakeSound;

    private void Awake()
    {
        InitLandscapeSupport();

        tra = GetComponent<Transform>();
        cam = GetComponent<Camera>();
        asp = cam.aspect;

        // Aspect is width over height, so a 1080x2160 portrait screen gives 0.5 and takes this
        // tall branch, with sizes 6.21 zoomed in and 7.25 zoomed out.
        if (asp <= 0.53f)
        {
            targOthr = 6.2f + 0.01f;
            targOthrOut = 7.25f;
            lowAsp = true;

            if (realRes != null && dubRes != null)
            {
                realRes.SetActive(false);
                dubRes.SetActive(true);
            }
        }
        else
        {
            targOthr = 5.2f + 0.01f;
            targOthrOut = 6.25f;
        }


        //Lv
        if (PlayerPrefs.GetInt("From") == 1)
        {
            lvlText.SetActive(true);
            Invoke("GoonOff", 1.7f);

            if (lowAsp) cam.orthographicSize = 7.2f;
            else
            {
                cam.orthographicSize = 6.2f;

                if (asp > 1)
                {
                    if (asp < 1.4f) tra.position = new Vector3(-13, tra.position.y, -10);
                    else tra.position = new Vector3(-17, tra.position.y, -10);
                }
            }
        }
        else
        {
            // Any other "From" value frames the level at once at its zoomed size without an entry
            // slide.
            if (lowAsp)
            {
                cam.orthographicSize = 6.2f;
                tra.position = new Vector3(-0.4f, tra.position.y, -10);
                buttons.GetComponent<RectTransform>().offsetMax = new Vector2(0, -5);
                buttons.GetComponent<RectTransform>().offsetMin = new Vector2(0, +5);
            }
            else
            { 
                cam.orthographicSize = 5.2f;
                tra.position = new Vector3(-0.4f, tra.position.y, -10);
                buttons.GetComponent<RectTransform>().offsetMax = new Vector2(0, -5);
                buttons.GetComponent<RectTransform>().offsetMin = new Vector2(0, +5);
            }    
        }

        // DoShake plays its clip through this AudioSource, so one must sit on the same object.
        ShakeSound = GetComponent<AudioSource>();
    }

    //for Exit
    private void Update()
    {
        // Each Escape press counts toward the double-press quit handled in CheckExit.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            count += 1;
            CheckExit();
        }
    }

    //for Exit
    private void ClearT()
    {
        count = 0;
    }

    //for Exit
    private void CheckExit()
    {
        // Each press schedules a reset 1.55 s later. A first press gives count 1 and opens the
        // menu. A second press inside that window gives count 2 and quits the application.
        Invoke("ClearT", 1.55f);

        if (count <= 1) MainMenu(); 
        else if (count >= 1.1f)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// With goon false, this sets the slide target to x -0.4 at the current height. It resets
    /// "From" to 0 so a later restart does not repeat the entry, then starts StartSlide.
    /// </summary>
    private void GoonOff()
    {
        if (goon)
        {
            goon = false;
            lvlText.SetActive(false);
            buttons.Play();
        }
        else
        {
            target = new Vector3(-0.4f, tra.position.y, -10);
            PlayerPrefs.SetInt("From", 0);
            StartCoroutine(StartSlide());
        }
    }

    IEnumerator StartSlide()
    {
        // Set for the whole entry so MainMenu ignores requests until the zoom finishes.
        sliding = true;

        while (Vector3.Distance(tra.position, target) > 0.01f)
        {
            tra.position = Vector3.SmoothDamp(tra.position, target, ref velocity, smoothTime);
            yield return null;
        }
    
        lvlText.SetActive(false);
        buttons.Play();

        // The zoom step shrinks geometrically: 0.092, 0.0851, and so on. The total can reach
        // 0.092/(1-0.925) ≈ 1.23 units, which covers the 0.99 needed to go from 6.2 to 5.21 or
        // from 7.2 to 6.21.
        float ss = 0.092f;

        while (cam.orthographicSize > targOthr)
        {
            cam.orthographicSize -= ss;
            ss *= 0.925f;
            yield return null;
        }

        sliding = false;
    }

    #region Exit
    /// <summary>
    /// If goof is set, this cancels every pending Invoke on this behaviour and loads at once.
    /// Otherwise it plays ButtonsAnim backward from its end to reverse the button entry, then zooms
    /// and slides out.
    /// </summary>
    public void EndSlide()
    {
        if (goof)
        {
            goof = false;
            CancelInvoke();
            LoadingLvl();
        }
        else
        {
            buttons["ButtonsAnim"].speed = -1;
            buttons["ButtonsAnim"].time = buttons["ButtonsAnim"].length;
            buttons.Play();
            StartCoroutine(OutSlide());
        }
    }

    IEnumerator OutSlide()
    {
        // The same geometric step with factor 0.94 can total about 1.53 units, enough for the 1.04
        // from 5.21 to 6.25 or from 6.21 to 7.25.
        float ss = 0.092f;

        while (cam.orthographicSize < targOthrOut)
        {
            cam.orthographicSize += ss;
            ss *= 0.94f;
            yield return null;
        }

        // Negative smoothTime moves left to x -14 in landscape or -9 in portrait, and positive
        // moves right to 14 or 9. The speed grows by 1.18 each frame, so a start of 0.025 reaches
        // about 3.6 after 30 frames.
        if (smoothTime < 0)
        {
            float xf;
            if (asp > 1) xf = -14;
            else xf = -9;
            while (tra.position.x > xf)
            {
                tra.position += Vector3.right * Time.deltaTime * smoothTime;
                smoothTime *= 1.18f;
                yield return null;
            }
        }
        else
        {
            float xb;
            if (asp > 1) xb = 14; 
            else xb = 9;
            while (tra.position.x < xb)
            {
                tra.position += Vector3.right * Time.deltaTime * smoothTime;
                smoothTime *= 1.18f;
                yield return null;
            }
        }

        sliding = false;
        // Only the menu path sets tomenu, so only that path loads its scene from here.
        if (tomenu) LoadingLvl();
    }
    #endregion

    /// <summary>
    /// "From" 0 makes the reloaded current scene open without the entry slide; the load happens 0.2
    /// s later.
    /// </summary>
    public void Rest()
    {
        PlayerPrefs.SetInt("From", 0);

        sceneName = SceneManager.GetActiveScene().name;
        Invoke("LoadingLvl", 0.2f);
    }

    /// <summary>
    /// "From" 1 makes the reloaded scene replay the entry slide and level text; the load happens
    /// after 1 s.
    /// </summary>
    public void RestEndls()
    {
        PlayerPrefs.SetInt("From", 1);

        sceneName = SceneManager.GetActiveScene().name;
        Invoke("LoadingLvl", 1);
    }

    public void MainMenu()
    {
        // The sliding guard drops repeated menu requests, including Escape presses, while any
        // slide is in progress. The negative speed sends the camera left, and tomenu makes
        // OutSlide load "Lvls".
        if (!sliding)
        {
            sliding = true;
            sceneName = "Lvls";
            PlayerPrefs.SetInt("From", 0);
            smoothTime = -0.025f;
            tomenu = true;
            EndSlide();
        }
    }

    public void MainMenuEndls()
    {
        PlayerPrefs.SetInt("From", 0);
        sceneName = "Lvls";
        Invoke("LoadingLvl", 1);
    }

    /// <summary>
    /// Outside endless mode, this records each level under its scene name: 0 means not recorded, 1
    /// means cleared using the extra, 2 means cleared without it. A clean clear upgrades 0 or 1 to
    /// 2 and counts once toward NonExtraAch. A clear that used the extra only moves 0 to 1, so a 2
    /// is never lowered.
    /// </summary>
    public void NextLvl(bool UsedExt, int turns)
    {
        if (!endls)
        {
            sceneName = SceneManager.GetActiveScene().name;

            if (!UsedExt)
            {
                int ex = PlayerPrefs.GetInt(sceneName);
                if (ex <= 1)
                {
                    NonExtraAch();
                    PlayerPrefs.SetInt(sceneName, 2);
                    Analytics.CustomEvent(sceneName + "NonU");
                }
            }
            else
            {
                int ex = PlayerPrefs.GetInt(sceneName);
                if (ex == 0)
                {
                    PlayerPrefs.SetInt(sceneName, 1);
                    Analytics.CustomEvent(sceneName + "Used");
                }
            }
        }

        sceneName = nextLvlName;

        // Returning to "Lvls" sets "From" to 3 and exits left. Any other next scene sets "From" to
        // 1 so its entry slide plays, and exits right.
        if (sceneName == "Lvls")
        {
            PlayerPrefs.SetInt("From", 3);
            smoothTime = -0.025f;
        }
        else
        {
            PlayerPrefs.SetInt("From", 1);
            smoothTime = 0.025f;
        }

        // Adds this level's turn count to the running total before the exit slide starts.
        TurninAch(turns);
        sliding = true;
        EndSlide();
    }

    public void LoadingLvl()
    {
        SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
    }

    public void CamCol(bool darkk)
    {
        // The dark mode uses grey 47 and also darkens the listed sprites when tpLvl is set; the
        // light mode only changes the background.
        if (darkk)
        { 
            cam.backgroundColor = new Color32(47, 47, 47, 255);
            if(tpLvl)Tpsrss();
        }
        else cam.backgroundColor = new Color32(218,220,220, 255);
    }

    private void Tpsrss()
    {
        for (int i = 0; i < tpSrs.Length; i++)
        {
            tpSrs[i].color = new Color32(47, 47, 47, 255);
        }
    }

    /// <summary>
    /// Outside endless mode this sets a mid-grey background, then shakes without the sound that
    /// DoShake plays.
    /// </summary>
    public void DoSlientShake()
    {
        if(!endls)cam.backgroundColor = new Color32(147, 147, 147, 255);
        StartCoroutine("ProcessShake");
    }


    public void DoShake()
    {  
        StartCoroutine("ProcessShake");
        ShakeSound.PlayOneShot(ShakeSound.clip);
    }

    /// <summary>
    /// A call while a shake is running ends at once, so overlapping shakes never stack. Each frame
    /// the position jitters inside a sphere whose radius is the current intensity. The saved
    /// position and rotation are restored afterwards. Rotation noise is off unless shakeRotation is
    /// set.
    /// </summary>
    IEnumerator ProcessShake()
    {
        if (!isShakeRunning)
        {
            OriginalPos = tra.position;
            OriginalRot = tra.rotation;

            isShakeRunning = true;
            float currentShakeIntensity = shakeIntensity;
            while (currentShakeIntensity > 0)
            {
                if (shakePosition)
                {
                    tra.position = OriginalPos + Random.insideUnitSphere * currentShakeIntensity;
                }

                if (shakeRotation)
                {
                    tra.rotation = new Quaternion(
                        OriginalRot.x + Random.Range(-currentShakeIntensity, currentShakeIntensity) * .2f,
                        OriginalRot.y + Random.Range(-currentShakeIntensity, currentShakeIntensity) * .2f,
                        OriginalRot.z + Random.Range(-currentShakeIntensity, currentShakeIntensity) * .2f,
                        OriginalRot.w + Random.Range(-currentShakeIntensity, currentShakeIntensity) * .2f);
                }

                currentShakeIntensity -= shakeDecay;
                yield return null;
            }
            tra.position = OriginalPos;
            tra.rotation = OriginalRot;
            isShakeRunning = false;
        }
    }

    //Achivs
    public void NonExtraAch()
    {
        // The counter is saved even when the user is not signed in, so thresholds already passed
        // are reported on a later call once authenticated.
        int n = PlayerPrefs.GetInt("NoExtLvl");
        n++;
        PlayerPrefs.SetInt("NoExtLvl", n);

        // Every threshold reached so far is reported again at 100% on each call; for example, n =
        // 30 reports the 10 and 25 achievements.
        if (Social.localUser.authenticated)
        {
            if (n >= 10)
                Social.ReportProgress("ACHIEVEMENT_ID_NO_EXTRA_10", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                });  

            if (n >= 25)
                Social.ReportProgress("ACHIEVEMENT_ID_NO_EXTRA_25", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                }); 
            
            if (n >= 50)
                Social.ReportProgress("ACHIEVEMENT_ID_NO_EXTRA_50", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                });  
            
            if (n >= 75)
                Social.ReportProgress("ACHIEVEMENT_ID_NO_EXTRA_75", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                }); 
            
            if (n >= 96)
                Social.ReportProgress("ACHIEVEMENT_ID_NO_EXTRA_96", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                }); 
        }
    }

    public void TurninAch(int tur)
    {
        // Turns accumulate across levels in PlayerPrefs, and each call reports every threshold
        // already passed; for example, a total of 120 reports 25, 50 and 100.
        int n = PlayerPrefs.GetInt("TurnedHex");
        n += tur;
        PlayerPrefs.SetInt("TurnedHex", n);

        if (Social.localUser.authenticated)
        {
            if (n >= 25)
                Social.ReportProgress("ACHIEVEMENT_ID_TURNS_25", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                });

            if (n >= 50)
                Social.ReportProgress("ACHIEVEMENT_ID_TURNS_50", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                });

            if (n >= 100)
                Social.ReportProgress("ACHIEVEMENT_ID_TURNS_100", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                });

            if (n >= 250)
                Social.ReportProgress("ACHIEVEMENT_ID_TURNS_250", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                });

            if (n >= 500)
                Social.ReportProgress("ACHIEVEMENT_ID_TURNS_500", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                });

            if (n >= 1000)
                Social.ReportProgress("ACHIEVEMENT_ID_TURNS_1000", 100.0, (bool result) => {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                });
        }
    }

    /// <summary>
    /// Portrait is always allowed. Upside-down and both landscape orientations follow what
    /// AndroidRotationLockUtil.AllowAutorotation returns.
    /// </summary>
    private void InitLandscapeSupport()
    {
        bool autorot = AndroidRotationLockUtil.AllowAutorotation();
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = autorot;
        Screen.autorotateToLandscapeLeft = autorot;
        Screen.autorotateToLandscapeRight = autorot;
        
    }
}
