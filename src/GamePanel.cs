/*
 * Tracks the score and the powerups collected during a run. While the state is ROLL, Update adds
 * one point every 0.5 s. Starting a run resets the score and the counts. Continuing keeps the
 * score, resets the counts and marks the run as continued. On game over it reports the best score
 * and the pickups, then picks the next screen: the result if the run was already continued or the
 * score is not above the continue threshold, otherwise the coin continue when at least 30 of each
 * powerup are held, or else the video continue.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : MonoBehaviour
{
    public enum State { IDLE, ROLL };
    private State state = State.IDLE;

    public Text scoreText;
    private int score;

    /// <summary>
    /// Any overshoot past 0.5 is dropped when currTime resets, so the score rises by at most two
    /// points per second.
    /// </summary>
    private float timeToUpdateScore = 0.5f;
    private float currTime;

    private int powerup1;
    private int powerup2;
    private int powerup3;
    /// <summary>
    /// Set by OnGameContinue and cleared only by OnGameStart, which allows one continue per run.
    /// </summary>
    private bool isContinued;

    private void Awake()
    {
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameStart += OnGameStart;
        GameController.OnGameContinue += OnGameContinue;
        GameController.OnGameOver += OnGameOver;
        GameController.OnPowerup1 += OnPowerup1;
        GameController.OnPowerup2 += OnPowerup2;
        GameController.OnPowerup3 += OnPowerup3;
    }

    private void OnDestroy()
    {
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameStart -= OnGameStart;
        GameController.OnGameContinue -= OnGameContinue;
        GameController.OnGameOver -= OnGameOver;
        GameController.OnPowerup1 -= OnPowerup1;
        GameController.OnPowerup2 -= OnPowerup2;
        GameController.OnPowerup3 -= OnPowerup3;
    }

    private void Update()
    {
        if (state != State.ROLL) { return; }
        currTime += Time.deltaTime;
        if (currTime >= timeToUpdateScore)
        {
            currTime = 0.0f;
            score ++;
            setScore(score);
        }
    }

    private void OnGameHome()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
        state = State.IDLE;
    }

    private void OnGameStart()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        isContinued = false;
        currTime = 0.0f;
        score = 0;
        setScore(score);
        powerup1 = 0;
        powerup2 = 0;
        powerup3 = 0;
        state = State.ROLL;
    }

    private void OnGameContinue()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        isContinued = true;
        // The score is deliberately kept, so a continued run adds to its earlier points.
        currTime = 0.0f;
        powerup1 = 0;
        powerup2 = 0;
        powerup3 = 0;
        state = State.ROLL;
    }

    private void OnGameOver()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        state = State.IDLE;
        GameController.BestScore(score);
        GameController.PowerupScore(powerup1, powerup2, powerup3);
        // The stored counts are read only after this run's pickups have been passed to
        // PowerupScore.
        int p1 = GameData.Instance.GetPowerup1();
        int p2 = GameData.Instance.GetPowerup2();
        int p3 = GameData.Instance.GetPowerup3();
        if (isContinued)
        {
            GameController.GameResult();
        }
        else if (score > GameData.Instance.GetContinueScore())
        {
            // The 30 threshold matches the 30-per-powerup cost in ContinuePanel.Continue.
            if(p1 >= 30 && p2 >= 30 && p3 >= 30)
            {
                GameController.GameContinueCoin();
            }
            else
            {
                GameController.GameContinueVideo();
            }
            
        }
        else
        {
            GameController.GameResult();
        }
    }

    private void setScore(int score)
    {
        scoreText.text = score.ToString();
    }

    private void OnPowerup1()
    {
        // These counters go up on every pickup event, whatever the state is.
        powerup1++;
    }

    private void OnPowerup2()
    {
        powerup2++;
    }

    private void OnPowerup3()
    {
        powerup3++;
    }

}
