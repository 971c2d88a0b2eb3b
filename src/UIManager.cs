/*
 * Drives the in-game HUD and menu panels. Awake publishes the component through a static field so
 * other scripts can call its Update and Show methods, and Start sets which panels are visible
 * first. The pause, resume, restart and exit handlers swap panels and call GameController and
 * SoundManager. Resuming runs a countdown coroutine that unpauses the game and re-enables the
 * pause button near its end. The game-over and rate-us methods fill the summary texts or record
 * the player's choice through GameData and NumPlaysData.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    [Header("Data")]
    public GameObject objDataPanel;

    public Text textScore;
    public Text textSpeed;
    public Text textDistance;                    

    [Header("High Speed and combos")]
    public GameObject objHighSpeed;

    public Text textHighSpeed;
    public Text textCloseCallPoints;
    public RectTransform transformCloseCallPoints;

    public GameObject objCloseCallCombo;
    public Text textCloseCallCombo;

    public GameObject objWheelie;
    public Text textWheelie;

    [Header("Control")]
    public GameObject objControlTilt;

    public GameObject objControlTouch;

    [Header("GameOver")]
    public GameObject objGameOver;

    public Text textTotalScore;
    public Text textTotalDistance;
    public Text textTotalCloseCalls;
    public Text textTotalHighSpeed;
    public Text textTotalWheelie;
    public Text textTotalCash;
    public Text textCashDistance;
    public Text textCashCloseCalls;
    public Text textCashHighSpeed;
    public Text textCashWheelie;
    public Text textCurrentCash;
    public GameObject objBrokenGlass;

    [Header("Pause")]
    public GameObject objPause;

    public Button btnPause;
    public Text textResumeCooldown;

    [Header("Loading")]
    public GameObject loadingPanel;

    [Header("Rate Us Dialog")]
    public GameObject rateUsDialog;
    public Text textRateUs;

    private void Awake()
    {
        // Each Awake overwrites the static reference, so with several UIManagers the one that woke
        // last is the one reached.
        instance = this;
    }

	// Use this for initialization
	void Start()
    {
        objDataPanel.SetActive(true);
        objPause.SetActive(false);
        // The only place in this class that re-enables the pause button is the ResumeGame
        // countdown.
        btnPause.enabled   = false;
        objBrokenGlass.SetActive(false);
        objGameOver.SetActive(false);
        objHighSpeed.SetActive(false);
        objCloseCallCombo.SetActive(false);
        textCloseCallPoints.text   = string.Empty;
        textResumeCooldown.text    = string.Empty;
        // The product name is upper-cased and placed over two lines by the \r\n break.
        textRateUs.text            = "IF YOU LIKE " + Application.productName.ToUpperInvariant() + "\r\nPLEASE RATE US ON THE STORE!";
    }

    public void ButtonPauseClick()
    {
        SoundManager.instance.PlayClipButton();
        GameController.instance.SetPaused(true);
        // The button stays disabled while paused and through the countdown, so pausing cannot be
        // triggered again mid-countdown.
        btnPause.enabled = false;
        objPause.SetActive(true);
        objDataPanel.SetActive(false);
    }

    public void ButtonRestartClick()
    {
        SoundManager.instance.PlayClipButton();
        loadingPanel.SetActive(true);
        // Reloading the active scene by its name restarts the run from that scene's initial state;
        // the loading panel is shown first.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void ButtonResumeClick()
    {
        SoundManager.instance.PlayClipButton();
        objPause.SetActive(false);
        objDataPanel.SetActive(true);
        // Resume does not unpause here; the game stays paused until the ResumeGame coroutine
        // reaches its last half second.
        ShowResumeCountDown();
    }

    public void ShowResumeCountDown()
    {
        // The coroutine is started by name, and each call starts another independent countdown.
        StartCoroutine("ResumeGame");
    }

    IEnumerator ResumeGame()
    {
        // Trace: the timer starts at 2 with "3" shown, "2" appears once it is 1.5 or below, "1"
        // once it is 1 or below, and "GO!" from 0.5 down until it goes negative. That is about two
        // seconds in all.
        float timer = 2f;
        textResumeCooldown.text = "3";

        while (timer >= 0f)
        {
            timer -= Time.deltaTime;
            if (timer <= 0.5f)
            {
                textResumeCooldown.text = "GO!";
                // The "GO!" branch runs on every remaining frame. This check keeps
                // SetPaused(false) and the button enable from repeating once the game has left the
                // Paused state.
                if (GameController.instance.gameState == GameController.GameState.Paused)
                {
                    GameController.instance.SetPaused(false);
                    btnPause.enabled = true;
                }
            }
            else if ((timer <= 1f) && (timer > 0.5f)) textResumeCooldown.text = "1";
            else if ((timer <= 1.5f) && (timer > 1f)) textResumeCooldown.text = "2";
            // Yielding waits one frame, and the timer then advances by that frame's
            // Time.deltaTime.
            yield return 0;
        }

        textResumeCooldown.text = string.Empty;
    }

    public void ButtonExitClick()
    {
        SoundManager.instance.PlayClipButton();
        loadingPanel.SetActive(true);
        // Build index 0 is the first scene in the build settings.
        SceneManager.LoadScene(0);
    }

    public void UpdateSpeed(float speed)
    {
        // The factor 3.6 converts metres per second to km/h, e.g. 25 becomes 90 km/h.
        textSpeed.text = Mathf.RoundToInt(speed * 3.6f) + " km/h";
    }

    public void UpdateDistance(float distance)
    {
        // Metres become kilometres with the culture's default decimals, e.g. 12340 shows as "12.34
        // km" under a two-decimal culture.
        textDistance.text = (distance / 1000f).ToString("F") + " km";
    }

    public void UpdateScore(float score)
    {
        textScore.text = Mathf.RoundToInt(score).ToString();
    }

    public void UpdateHighSpeedTime(float timeOnHighSpeed)
    {
        if (timeOnHighSpeed > 0f)
        {
            // The activeSelf check skips a redundant SetActive call while the panel is already
            // showing.
            if (!objHighSpeed.activeSelf) objHighSpeed.SetActive(true);
            textHighSpeed.text = timeOnHighSpeed.ToString("F");
        }
        else
        {
            // A zero or negative time hides the panel.
            objHighSpeed.SetActive(false);
        }
    }

    public void UpdateWheelieTime(float time)
    {
        if (time > 0)
        {
            if (!objWheelie.activeSelf) objWheelie.SetActive(true);
            textWheelie.text = time.ToString("F");
        }
        else
        {
            // A zero or negative time hides the wheelie panel, matching UpdateHighSpeedTime.
            objWheelie.SetActive(false);
        }
    }

    public void UpdateCloseCall(int points)
    {
        if (points > 0)
        {
            // Each positive call starts a new CloseCall animation, and runs that overlap move and
            // fade the same text and transform.
            StartCoroutine("CloseCall", points);
            textCloseCallPoints.text = "+" + points;
        }
        else
        {
            textCloseCallPoints.text = string.Empty;
        }
    }

    public void UpdateCloseCallCombo(int combo)
    {
        // The combo counter appears only from 2 upward; a combo of 0 or 1 hides it.
        if (combo > 1)
        {
            if (!objCloseCallCombo.activeSelf) objCloseCallCombo.SetActive(true);
            textCloseCallCombo.text = "OVERTAKES: " + combo;
        }
        else
        {
            objCloseCallCombo.SetActive(false);
        }
    }

    IEnumerator CloseCall(int points)
    {
        // Each frame moves the text up 1 unit and lowers alpha by 30/255, so it is transparent
        // after about nine frames. At 60 fps the 0.4 s timer lasts about 25 frames, and the rise
        // grows with frame rate.
        float timer                             = 0.4f;
        textCloseCallPoints.color               = new Color(textCloseCallPoints.color.r, textCloseCallPoints.color.g, textCloseCallPoints.color.b, 1f);
        transformCloseCallPoints.localPosition  = new Vector3(0f, 0f, 0f);
        textCloseCallPoints.text                = "+" + points;

        while (timer >= 0f)
        {
            timer -= Time.deltaTime;
            transformCloseCallPoints.localPosition  = new Vector3(0f, transformCloseCallPoints.localPosition.y + 1f, 0f);
            textCloseCallPoints.color               = new Color(textCloseCallPoints.color.r, textCloseCallPoints.color.g, textCloseCallPoints.color.b, textCloseCallPoints.color.a - 30f / 255f);
            yield return 0;
        }

        // Resetting to opaque and to the origin lets the next run start from the same state.
        textCloseCallPoints.text    = string.Empty;
        textCloseCallPoints.color   = new Color(textCloseCallPoints.color.r, textCloseCallPoints.color.g, textCloseCallPoints.color.b, 1f);
        transformCloseCallPoints.localPosition = new Vector3(0f, 0f, 0f);
    }

    public void SetControlTypeToTilt()
    {
        objControlTilt.SetActive(true);
        objControlTouch.SetActive(false);
    }

    public void SetControlTypeToTouch()
    {
        objControlTilt.SetActive(false);
        objControlTouch.SetActive(true);
    }

    public void ShowGameOverWindow(float totalScore, float totalDistance, int totalCloseCalls, float totalHighSpeed, float totalWheelie, int cashDistance,
        int cashCloseCalls, int cashHighSpeed, int cashWheelie, int totalCash, int currentCash)
    {
        textTotalScore.text         = Mathf.RoundToInt(totalScore).ToString();
        // The distance is shown in kilometres as in UpdateDistance. The "n0" values get group
        // separators and no decimals, e.g. 12345 shows as "12,345" in en-US.
        textTotalDistance.text      = (totalDistance / 1000f).ToString("F");
        textTotalCloseCalls.text    = totalCloseCalls.ToString();
        textTotalHighSpeed.text     = totalHighSpeed.ToString("F");
        textTotalWheelie.text       = totalWheelie.ToString("F");
        textCashDistance.text       = cashDistance.ToString("n0");
        textCashCloseCalls.text     = cashCloseCalls.ToString("n0");
        textCashHighSpeed.text      = cashHighSpeed.ToString("n0");
        textCashWheelie.text        = cashWheelie.ToString("n0");
        textTotalCash.text          = totalCash.ToString("n0");
        textCurrentCash.text        = currentCash.ToString("n0");

        // The summary replaces the HUD, and both control overlays are hidden so neither input
        // widget remains on screen.
        objGameOver.SetActive(true);
        objDataPanel.SetActive(false);
        objControlTilt.SetActive(false);
        objControlTouch.SetActive(false);
    }

    public void ShowBrokenGlass()
    {
        objBrokenGlass.SetActive(true);
    }

    public void ShowRateUsDialog()
    {
        rateUsDialog.SetActive(true);
    }

    public void ButtonYesRateUs()
    {
        SoundManager.instance.PlayClipButton();
        rateUsDialog.SetActive(false);
        // Yes and No clear the flag through GameData, while Maybe only resets NumPlaysData's day
        // count and leaves the flag set.
        GameData.SetShowRateUsDialog(false);
        Application.OpenURL("market://details?id=com.example.HighwayCityMotorcycleTrafficRiderRacing");
    }

    public void ButtonMaybeRateUs()
    {
        SoundManager.instance.PlayClipButton();
        rateUsDialog.SetActive(false);
        NumPlaysData.instance.ResetNumDays();
    }

    public void ButtonNoRateUs()
    {
        SoundManager.instance.PlayClipButton();
        rateUsDialog.SetActive(false);
        GameData.SetShowRateUsDialog(false);
    }
}
