/*
 * Holds the Text and GameObject references that the scene builder fills in, and exposes a static
 * instance so game scripts can push values to them. Each Update method formats one value into one
 * HUD label, converting speed from m/s to km/h, distance from metres to km with two decimals, and
 * times with one decimal. ShowResumeCountDown runs a three-second coroutine that ends by unpausing
 * GameController. The game-over window is filled completely before it is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The HUD, the resume countdown, the game-over window and the rate-us dialog.
/// </summary>
public class UIManager : MonoBehaviour
{

    public static UIManager instance;

    // HUD
    public Text textSpeed;
    public Text textDistance;
    public Text textScore;
    public Text textHighSpeedTime;
    public Text textDriftTime;
    public Text textCloseCallCombo;
    public Text textCloseCall;
    public Text textCountDown;

    // Touch buttons that only steer
    public GameObject buttonLeft;
    public GameObject buttonRight;

    // Game Over window
    public GameObject gameOverWindow;
    public Text textGameOverScore;
    public Text textGameOverDistance;
    public Text textGameOverCloseCalls;
    public Text textGameOverHighSpeedTime;
    public Text textGameOverDriftTime;
    public Text textGameOverCashDistance;
    public Text textGameOverCashCloseCall;
    public Text textGameOverCashHighSpeed;
    public Text textGameOverCashDrift;
    public Text textGameOverCashEarned;
    public Text textGameOverTotalCash;

    public GameObject rateUsDialog;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A speed of 25 m/s shows as 90.
    /// </summary>
    public void UpdateSpeed(float speed)
    {
        // m/s to km/h
        textSpeed.text = Mathf.RoundToInt(speed * 3.6f).ToString();
    }

    public void UpdateDistance(float distance)
    {
        // 1234 m shows as 1.23. ToString uses the current culture, so the decimal separator
        // follows it.
        textDistance.text = (distance / 1000f).ToString("F2");
    }

    public void UpdateScore(float score)
    {
        textScore.text = Mathf.RoundToInt(score).ToString();
    }

    public void UpdateHighSpeedTime(float time)
    {
        textHighSpeedTime.text = time.ToString("F1");
    }

    public void UpdateDriftTime(float time)
    {
        textDriftTime.text = time.ToString("F1");
    }

    public void UpdateCloseCallCombo(int combo)
    {
        textCloseCallCombo.text = "x" + combo;
    }

    public void UpdateCloseCall(int points)
    {
        textCloseCall.text = "+" + points;
    }

    public void ShowResumeCountDown()
    {
        // Started by name, so the string must match the coroutine method below.
        StartCoroutine("ResumeCountDown");
    }

    IEnumerator ResumeCountDown()
    {
        // Shows 3, 2 and 1 for one second each, then clears the label and unpauses, so play
        // resumes about three seconds after the call.
        for (int count = 3; count > 0; count--)
        {
            textCountDown.text = count.ToString();
            yield return new WaitForSeconds(1f);
        }
        textCountDown.text = string.Empty;
        GameController.instance.SetPaused(false);
    }

    public void ShowGameOverWindow(float score, float distance, int closeCalls, float timeOnHighSpeed, float timeOnDriftMode,
        int cashDistance, int cashCloseCall, int cashOnHighSpeed, int cashOnDriftMode, int totalCashEarned, int totalCash)
    {
        textGameOverScore.text = Mathf.RoundToInt(score).ToString();
        textGameOverDistance.text = (distance / 1000f).ToString("F2");
        textGameOverCloseCalls.text = closeCalls.ToString();
        textGameOverHighSpeedTime.text = timeOnHighSpeed.ToString("F1");
        textGameOverDriftTime.text = timeOnDriftMode.ToString("F1");
        textGameOverCashDistance.text = cashDistance.ToString();
        textGameOverCashCloseCall.text = cashCloseCall.ToString();
        textGameOverCashHighSpeed.text = cashOnHighSpeed.ToString();
        textGameOverCashDrift.text = cashOnDriftMode.ToString();
        textGameOverCashEarned.text = totalCashEarned.ToString();
        textGameOverTotalCash.text = totalCash.ToString();
        // Activated last, so the window never appears with old values.
        gameOverWindow.SetActive(true);
    }

    public void ShowRateUsDialog()
    {
        rateUsDialog.SetActive(true);
    }

    // Tilt steers, so only the buttons for speed stay.
    public void SetControlTypeToTilt()
    {
        // Up and down have no field here and stay visible in both modes.
        buttonLeft.SetActive(false);
        buttonRight.SetActive(false);
    }

    public void SetControlTypeToTouch()
    {
        buttonLeft.SetActive(true);
        buttonRight.SetActive(true);
    }
}
