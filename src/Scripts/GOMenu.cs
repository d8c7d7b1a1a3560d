/*
 * Builds the endless-mode game-over screen from the GameManEndless run: it shows the score, keeps
 * the stored endless high score up to date and tints the texts in dark mode. It also saves a
 * starting count under StSq, which is the base plus a bonus taken from the score. RewardDouble can
 * later raise that bonus, and Leaderboards posts the high score.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class GOMenu : MonoBehaviour {
    public GameManEndless gme;
    public AdMngr adman;
	public GameObject newText;
	public Text scoret;
	public Text hight;
	public Text SqAt;
	public Text[] txts;
	/// <summary>
	/// After Start this holds the larger of the stored and current score, and Leaderboards reports
	/// it.
	/// </summary>
	int hscore;
	float diaDivide;
	int diaADD;
	float diaScore;
	int totalSq;

	void Start () {
        Debug.LogError("===> GoMenu...." + gme.turned);
        scoret.text = gme.turned.ToString ();
		hscore= PlayerPrefs.GetInt ("HighScoreEndless");
		// The comparison is strict, so a tie keeps the old record and leaves newText hidden.
		if (hscore < gme.turned) {
			PlayerPrefs.SetInt ("HighScoreEndless" , gme.turned);
			newText.SetActive (true);
			hight.text = gme.turned.ToString ();
			hscore = gme.turned;
		}else{
			hight.text = hscore.ToString ();
		}

		if (gme.darkMode) {
			newText.GetComponent<Text> ().color = new Color32 (200, 200, 200, 255);
			scoret.color = new Color32 (200, 200, 200, 255);
			hight.color = new Color32 (200, 200, 200, 255);
			SqAt.color = new Color32 (200, 200, 200, 255);
			for (int i=0;i<txts.Length;i++){
				txts [i].color = new Color32 (200, 200, 200, 255);
			}
		}

		diaScore = gme.turned;
		// The bonus is a tenth of the score, rounded by Mathf.RoundToInt, which picks the even
		// integer on halves: 25 gives 2, 35 gives 4, and 9 or less gives 0.
		if (diaScore > 9) {
			diaDivide = diaScore / 10;
			diaADD = Mathf.RoundToInt (diaDivide);
		} else {
			diaADD = 0;
		}
		totalSq = gme.StartingSq + diaADD;
		SqAt.text = gme.StartingSq.ToString () + " + " +  diaADD.ToString();
		PlayerPrefs.SetInt ("StSq", totalSq);

        adman.Check2x();
    }


    public void RewardDouble()
    {
       
            // Bonuses of 0 or 1 jump to 3, and larger ones double, so 4 becomes 8; each call acts
            // on the current bonus and rewrites StSq.
            if (diaADD < 2)
            {
                diaADD = 3;
                totalSq = gme.StartingSq + diaADD;
                SqAt.text = gme.StartingSq.ToString() + " + " + diaADD.ToString();
                PlayerPrefs.SetInt("StSq", totalSq);
            }
            else
            {
                diaADD = diaADD + diaADD;
                totalSq = gme.StartingSq + diaADD;
                SqAt.text = gme.StartingSq.ToString() + " + " + diaADD.ToString();
                PlayerPrefs.SetInt("StSq", totalSq);
            }
           
        
    }

    public void Leaderboards()
    {

		if (Social.localUser.authenticated)
		{
            // The callback ignores the success flag, so the leaderboard opens even if reporting
            // failed.
            Social.ReportScore(hscore, "LEADERBOARD_ID_PLACEHOLDER", (bool succes) => {
                PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_ID_PLACEHOLDER");
            });
		}
		else 
		{
			Social.localUser.Authenticate((bool success)=> {
                // A failed sign-in shows nothing.
                if (success)
                {
                    Social.ReportScore(hscore, "LEADERBOARD_ID_PLACEHOLDER", (bool succees) => {
                        PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_ID_PLACEHOLDER");
                    });
				}
            });
        }
    }
}
