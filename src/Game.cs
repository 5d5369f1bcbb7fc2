/*
 * Scene components for play: a light that trails the ball, pickups that grant one of three
 * powerups, pooled burst effects and floating labels that announce a pickup, and spikes that
 * report collisions. Pickups, spikes and labels find the ball by its "Ball" tag in Awake, so the
 * ball must exist by then or they stay inert. On contact a pickup spawns a PowerupEffect and,
 * unless the ball is already powered, a PowerupText from ObjectPoolManager, then calls Init on
 * each by message. It then raises the matching GameController powerup event, and both pooled
 * objects return themselves to the pool 1.5 seconds later.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class LightFollower : MonoBehaviour {
	
	public GameObject target;
	/// <summary>
	/// Subtracting this negative offset raises the light: a target at y 2.0 puts the light at y
	/// 3.6.
	/// </summary>
	private Vector3 offset = new Vector3 (0f, -1.6f, 0f);

	void LateUpdate () {
		// LateUpdate runs after all Update calls, so the light uses the target's final position
		// for the frame.
		transform.position = target.transform.position - offset;
	}
}

public class PowerupEffect : MonoBehaviour {

	/// <summary>
	/// Pool key used for both Spawn and Despawn, so the object goes back to the pool it came from.
	/// </summary>
	public const string Type = "powerup_effect";

	ParticleSystem ps;

	void Awake() {
		ps = GetComponent<ParticleSystem> ();
	}

	/// <summary>
	/// Called by message from PowerupItem after each spawn, so a reused pooled object replays its
	/// particles and schedules its own return.
	/// </summary>
	void Init() {
		if (ps != null) {
			ps.Play ();
		}
		Invoke ("Despawn", 1.5f);
	}

	void Despawn() {
		if (ps != null) {
			ps.Stop ();
		}
		ObjectPoolManager.Instance.Despawn (Type, gameObject);
	}
}

public class PowerupItem : MonoBehaviour {
	
	/// <summary>
	/// NONE is the default until UpdateState picks a kind; a pickup still in NONE plays the effect
	/// and deactivates but grants nothing.
	/// </summary>
	private enum State {
		NONE,
		INVINCIBLE,
		FAST,
		SLOW
	};
	
	public GameObject effect;
	public GameObject text;

	private GameObject ball;
	private Ball ballScript;

	private bool gameStart;
	private State state;

	private bool isBallPowerStateOn;

	private int type;
	private Vector3 position = new Vector3 ();
	private Color powerup1Color = new Color32 (180, 185, 70, 255);
	private Color powerup2Color = new Color32 (70, 185, 90, 255);
	private Color powerup3Color = new Color32 (70, 165, 185, 255);

	void Awake() {

		ball = GameObject.FindGameObjectWithTag ("Ball");
		if (ball != null) {
			ballScript = ball.GetComponent<Ball> ();
		}
	}

	void OnTriggerEnter(Collider other) {
	
		if (ball == null) {
			return;
		}

		if(other.gameObject == ball) {
		
			// The burst effect plays on every pickup, even when no label is shown.
			ObjectPoolManager.Instance.Spawn(PowerupEffect.Type, transform.position).SendMessage("Init");

			if(ballScript != null) {
				isBallPowerStateOn = ballScript.IsPowerStateOn();
			}

			// When the ball is already powered the label is skipped, but the powerup event below
			// still fires; the numbers 1 to 3 match PowerupText's color and text cases.
			if(!isBallPowerStateOn) {
				if(state == State.INVINCIBLE) {
					ObjectPoolManager.Instance.Spawn(PowerupText.Type, ball.transform.position).SendMessage("Init", 1);
				}else if(state == State.FAST) {
					ObjectPoolManager.Instance.Spawn(PowerupText.Type, ball.transform.position).SendMessage("Init", 2);
				}else if(state == State.SLOW) {
					ObjectPoolManager.Instance.Spawn(PowerupText.Type, ball.transform.position).SendMessage("Init", 3);
				}
			}

			if(state == State.INVINCIBLE) {
				GameController.Powerup1();
			}else if(state == State.FAST) {
				GameController.Powerup2();
			}else if(state == State.SLOW) {
				GameController.Powerup3();
			}
			// Deactivated rather than destroyed, so the same pickup can be rerolled by UpdateState
			// and reused.
			gameObject.SetActive(false);
		}
	}
		
	/// <summary>
	/// Rerolls the pickup: picks a kind, tints it to match, and moves it to a new height.
	/// </summary>
	public void UpdateState() {
		// The integer overload of Random.Range excludes the maximum, so type is 1, 2 or 3.
		type = UnityEngine.Random.Range (1, 4);

		if (type == 1) {

			gameObject.GetComponent<Renderer>().material.color = powerup1Color;

			state = State.INVINCIBLE;

		} else if (type == 2) {

			gameObject.GetComponent<Renderer>().material.color = powerup2Color;

			state = State.FAST;

		} else if (type == 3) {

			gameObject.GetComponent<Renderer>().material.color = powerup3Color;

			state = State.SLOW;
		}

		// Keeps x and z and picks an integer height from 5 to 13; a roll of 7 gives y 7.0.
		position.Set (gameObject.transform.position.x, UnityEngine.Random.Range (5, 14), gameObject.transform.position.z);
		gameObject.transform.position = position;
	}
}

public class PowerupText : MonoBehaviour {

	public const string Type = "powerup_text";

	private GameObject ball;
	private TextMesh textMesh;

	private Vector3 position = new Vector3 ();
	private Vector3 rotation = new Vector3 (0, -60f, 0);
	private Color color1 = new Color32 (160, 160, 0, 255);
	private Color color2 = new Color32 (0, 160, 0, 255);
	private Color color3 = new Color32 (0, 140, 160, 255);

	void Awake() {

		ball = GameObject.FindGameObjectWithTag ("Ball");
		textMesh = gameObject.GetComponent<TextMesh> ();
	}
	
	/// <summary>
	/// Follows the ball only in x and z and leaves y to the tween started in Init, so the label
	/// rises while still tracking the ball.
	/// </summary>
	void LateUpdate() {
	
		if (ball != null) {
			position.Set (ball.transform.position.x, transform.position.y, ball.transform.position.z);
			transform.position = position;
		}
	}

	/// <summary>
	/// States 1 to 3 set color and localized text; any other value keeps whatever this pooled
	/// object showed last.
	/// </summary>
	void Init(int state) {

		if (state == 1) {
			textMesh.color = color1;
			textMesh.text = Localization.Instance.GetText ("invincible");
		} else if (state == 2) {
			textMesh.color = color2;
			textMesh.text = Localization.Instance.GetText ("speed") + " +15%";
		} else if (state == 3) {
			textMesh.color = color3;
			textMesh.text = Localization.Instance.GetText ("speed") + " -15%";
		}
	
		transform.localRotation = Quaternion.Euler (rotation); 
		// Rises 1.6 units over 0.8 seconds with an elastic overshoot, then stays until the despawn
		// at 1.5 seconds.
		LeanTween.moveY (gameObject, transform.position.y + 1.6f, 0.8f).setEase(LeanTweenType.easeOutElastic);
		Invoke ("Despawn", 1.5f);
	}

	void Despawn() {
		ObjectPoolManager.Instance.Despawn (Type, gameObject);
	}
}
public class Spike : MonoBehaviour {


	private GameObject ball;

	void Awake() {

		ball = GameObject.FindGameObjectWithTag ("Ball");
	}

	void OnTriggerEnter(Collider other) {

		if (ball == null) {
			return;
		}

		if(other.gameObject == ball) {
			// Delivered by message, so the ball object needs a BallHit method to react.
			ball.SendMessage("BallHit");
		}
	}
}       
