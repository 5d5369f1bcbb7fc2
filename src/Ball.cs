/*
 * Drives a physics ball that rolls forward along +Z, switching between idle and rolling on
 * GameController events. FixedUpdate overwrites the Rigidbody velocity on each physics step, using
 * ballSpeed and a ballJump boost that taps set and that then decays. Update counts the time of an
 * active powerup and, once it reaches powerupDuration, restores normal speed, jump, colour and
 * constraints. Init is shared by the home and start handlers and reads the speed and powerup-time
 * levels from GameData. Handlers are attached in Awake and detached in OnDestroy, so the static
 * events drop the ball when it is destroyed.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class Ball : MonoBehaviour
{
	public GameObject trailer;
	public AudioClip soundHit;
	public AudioClip soundLost;
	public AudioClip soundPowerup;

	private AudioSource sound;

	private Vector3 currVelocity = new Vector3();

	private enum State
	{
		IDLE,
		ROLL
	}

	/// <summary>
	/// Base forward speed. Init replaces it with 600 times the speed level's factor, so a factor of
	/// 1.5 gives 900.
	/// </summary>
	private float speedFactor = 600;
	private float jumpFactor = 120;

	/// <summary>
	/// Seconds a powerup lasts. Init sets it to 3 plus the time level's factor.
	/// </summary>
	private float powerupDuration = 3;

	/// <summary>
	/// The normal tint, followed by one tint per powerup in the order INVINCIBLE, FAST, SLOW.
	/// </summary>
	private Color ballColor = new Color32(60, 60, 60, 255);
	private Color ballPU1Color = new Color32(100, 100, 0, 255);
	private Color ballPU2Color = new Color32(0, 100, 0, 255);
	private Color ballPU3Color = new Color32(10, 100, 120, 255);

	private enum PowerupState
	{
		NONE,
		INVINCIBLE,
		FAST,
		SLOW
	}

	private State state;

	private float ballSpeed;
	/// <summary>
	/// Upward term added to Y velocity on each physics step. A tap sets it to jumpFactor, and
	/// FixedUpdate shrinks it afterwards.
	/// </summary>
	private float ballJump;

	private PowerupState powerupState;
	private float powerupTime;

	void Awake()
	{
		sound = GetComponent<AudioSource> ();
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameStart += OnGameStart;
		GameController.OnGameContinue += OnGameStart;
		GameController.OnGameOver += OnGameOver;
		GameController.OnPowerup1 += OnPowerup1;
		GameController.OnPowerup2 += OnPowerup2;
		GameController.OnPowerup3 += OnPowerup3;
		GameController.OnSimpleTap +=  OnSimpleTap; 
	}

	void OnDestroy()
	{
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameStart -= OnGameStart;
		GameController.OnGameContinue -= OnGameStart;
		GameController.OnGameOver -= OnGameOver;
		GameController.OnPowerup1 -= OnPowerup1;
		GameController.OnPowerup2 -= OnPowerup2;
		GameController.OnPowerup3 -= OnPowerup3;
		GameController.OnSimpleTap -= OnSimpleTap; 
	}

	void FixedUpdate()
	{
		if (state == State.ROLL) {
			// X velocity is forced to 0 and Z to ballSpeed times fixedDeltaTime, so sideways and
			// forward motion come only from this line. Y keeps gravity's result plus the jump
			// term. For example, ballSpeed 600 at a fixedDeltaTime of 0.02 gives a Z velocity of
			// 12.
			currVelocity.Set(0, GetComponent<Rigidbody>().velocity.y + ballJump * Time.fixedDeltaTime, ballSpeed * Time.fixedDeltaTime);
			GetComponent<Rigidbody>().velocity = currVelocity;
			// Decays geometrically (120, 108, 97.2, …), so a tap's lift fades over many steps
			// instead of stopping at once.
			ballJump *= 0.9f;
		}
	}

	public bool IsPowerStateOn()
	{
		if (powerupState == PowerupState.NONE)
			return false;
		return true;
	}

	void Update()
	{	
		if (state == State.ROLL) {
			// Time only accumulates while rolling, so a game over pauses the powerup countdown.
			if (powerupState == PowerupState.INVINCIBLE || powerupState == PowerupState.FAST || powerupState == PowerupState.SLOW) {
				powerupTime += Time.deltaTime;
				if (powerupTime >= powerupDuration) {
					powerupTime = 0;
					ballSpeed = speedFactor;
					// Undoes SLOW's 108 and puts back the rolling constraints, which an expiring
					// powerup of any kind shares.
					jumpFactor = 120;
					LeanTween.cancel (gameObject);
					LeanTween.color (gameObject, ballColor, 0.2f);
					GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX;
					powerupState = PowerupState.NONE;
				}
			}
		}
	}

	/// <summary>
	/// Resets per-run values. It runs before state becomes ROLL because FixedUpdate reads
	/// ballSpeed. Position (0, 10, 0) drops the ball from above.
	/// </summary>
	private void Init()
	{
		BallLevelData speedLevelData = GameData.Instance.GetCurrentSpeedLevelData();
		speedFactor = 600 * speedLevelData.factor;
		ballSpeed = speedFactor;
		jumpFactor = 120;
		ballJump = 0;

		BallLevelData timeLevelData = GameData.Instance.GetCurrentTimeLevelData();
		powerupDuration = 3 + timeLevelData.factor;

		transform.position = new Vector3(0, 10, 0);

		powerupState = PowerupState.NONE;
		powerupTime = 0;

		LeanTween.cancel (gameObject);
		LeanTween.color (gameObject, ballColor, 0.1f);
	}

	private void OnGameHome()
	{		
		Init ();
		// All position and rotation axes are frozen, so the ball hangs still at its spawn point
		// until a start.
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePosition;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		if (trailer != null)
			trailer.SetActive (false);
		state = State.IDLE;
		powerupState = PowerupState.NONE;
	}

	private void OnGameStart()
	{
		Init ();
		// Y and Z position and X rotation stay free, so the ball can fall, move forward and spin
		// about X.
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		if (trailer != null)
			trailer.SetActive (true);
		state = State.ROLL;
		powerupState = PowerupState.NONE;
	}

	private void OnGameOver()
	{
		// Only the first game over while rolling plays the sound and stops the body. Repeats do
		// nothing.
		if (state != State.ROLL)
			return;
		if (sound != null && GameData.Instance.GetSoundOn())
			sound.PlayOneShot (soundLost);
		// With state set to IDLE, FixedUpdate stops writing velocity, so the slept body stays
		// still.
		GetComponent<Rigidbody>().Sleep ();
		state = State.IDLE;
	}

	private void OnPowerup1()
	{
		// The sound plays even when a powerup is already active. The new pickup is then ignored
		// and the running one keeps its timer.
		if (sound != null && GameData.Instance.GetSoundOn())
			sound.PlayOneShot (soundPowerup);
		if (powerupState != PowerupState.NONE)
			return;
		powerupState = PowerupState.INVINCIBLE;
		powerupTime = 0;
		ballSpeed = speedFactor;
		jumpFactor = 120;
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX;
		LeanTween.cancel (gameObject);
		LeanTween.color (gameObject, ballPU1Color, 0.4f);
	}

	private void OnPowerup2()
	{
		if (sound != null && GameData.Instance.GetSoundOn())
			sound.PlayOneShot (soundPowerup);
		if (powerupState != PowerupState.NONE)
			return;
		powerupState = PowerupState.FAST;
		powerupTime = 0;
		// Fifteen percent faster, for example 600 becomes 690.
		ballSpeed = speedFactor * 1.15f;
		jumpFactor = 120;
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX;
		LeanTween.cancel (gameObject);
		LeanTween.color (gameObject, ballPU2Color, 0.4f);
	}

	private void OnPowerup3()
	{
		if (sound != null && GameData.Instance.GetSoundOn())
			sound.PlayOneShot (soundPowerup);
		if (powerupState != PowerupState.NONE)
			return;
		powerupState = PowerupState.SLOW;
		powerupTime = 0;
		ballSpeed = speedFactor * 0.85f;
		// Fifteen percent slower, with a weaker tap lift of 108 instead of 120.
		jumpFactor = 108;
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX;
		LeanTween.cancel (gameObject);
		LeanTween.color (gameObject, ballPU3Color, 0.4f);
	}

	private void OnSimpleTap(Gesture gesture)
	{
		if (state == State.ROLL) {
			if (sound != null && GameData.Instance.GetSoundOn())
				sound.PlayOneShot (soundHit);
			// Sets the boost rather than adding to it, so rapid taps do not stack.
			ballJump = jumpFactor;
		}
	}

	/// <summary>
	/// Ends the game unless the ball is invincible. It is ignored while not rolling.
	/// </summary>
	private void BallHit()
	{
		if (state != State.ROLL)
			return;
		if (powerupState != PowerupState.INVINCIBLE)
			GameController.GameOver ();
	}
		
}
