/*
 * Moves the camera after the ball with a damped offset, starts a gentle rotational sway after a
 * delay, and steps the background through five colours as play time passes. Home and start call
 * Init, continue calls Init2, and each handler sets isGameOver, which gates all of LateUpdate.
 * Init2 repeats Init's placement but keeps the current background colour, colour timer and stage
 * flags, so a continued run does not fall back to the first colour.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour {

	private Vector3 deltaPosition;
	public GameObject target;

	private float distanceZ = 10;
	private float distanceX = 4;

	private float wantedHeight;
	private float wantedDistanceZ;
	private float wantedDistanceX;

	private float currentHeight;
	private float currentDistanceZ;
	private float currentDistanceX;

	private float height = 7;
	private float heightDamping = 1;
	private float ZdistanceDamping = 1;
	private float XdistanceDamping = 1.5f;

	private Vector3 position = new Vector3();

	private Color bgColor0 = new Color32 (0xD2, 0xE1, 0xC8, 0xFF);
	private Color bgColor1 = new Color32 (0xC8, 0xE1, 0xE1, 0xFF);
	private Color bgColor2 = new Color32 (0xE1, 0xC8, 0xE1, 0xFF);
	private Color bgColor3 = new Color32 (0xE1, 0xC8, 0xC8, 0xFF);
	private Color bgColor4 = new Color32 (0xE1, 0xE1, 0xC8, 0xFF);
	private Color bgColor5 = new Color32 (0xC8, 0xC8, 0xC8, 0xFF);

	private float currTime;
	private float timeToStartRotate;
	private float angle1;
	private float angle2;

	private Quaternion rotation;

	private float colorTime;

	private bool changedColor1;
	private bool changedColor2;
	private bool changedColor3;
	private bool changedColor4;
	private bool changedColor5;

	void Awake()
	{
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameStart += OnGameStart;
		GameController.OnGameContinue += OnGameContinue;
		GameController.OnGameOver += OnGameOver;
	}

	void OnDestroy()
	{
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameStart -= OnGameStart;
		GameController.OnGameContinue -= OnGameContinue;
		GameController.OnGameOver -= OnGameOver;
	}

	void Init()
	{
		// Stops any running colour tween or game-over shake so it cannot overwrite the reset.
		LeanTween.cancel (gameObject);
		GetComponent<Camera> ().backgroundColor = bgColor0;
		colorTime = 0;
		changedColor1 = false;
		changedColor2 = false;
		changedColor3 = false;
		changedColor4 = false;
		changedColor5 = false;
		position.Set (14.6f, 19.8f, -8.4f);
		rotation = Quaternion.Euler (30, 300, 0.01f);
		angle1 = Mathf.PI / 2;
		angle2 = 0;
		currTime = 0;
		timeToStartRotate = 3;
		transform.position = position;
		transform.rotation = rotation;
		// At this moment the wanted Z equals the camera Z plus 10, so the camera glides forward
		// once following starts. Height is taken from the current gap, so vertical movement only
		// begins as the ball moves.
		distanceZ = transform.position.z - target.transform.position.z + 10;
		distanceX = 14.6f;
		height = transform.position.y - target.transform.position.y;
	}

	void Init2()
	{
		position.Set (14.6f, 19.8f, -8.4f);
		rotation = Quaternion.Euler (30, 300, 0.01f);
		angle1 = Mathf.PI / 2;
		angle2 = 0;
		currTime = 0;
		timeToStartRotate = 3;
		transform.position = position;
		transform.rotation = rotation;
		distanceZ = transform.position.z - target.transform.position.z + 10;
		distanceX = 14.6f;
		height = transform.position.y - target.transform.position.y;
	}

	private void OnGameHome()
	{
		Init ();
		isGameOver = true;
	}

	private void OnGameStart()
	{
		Init ();
		isGameOver = false;
	}

	private void OnGameContinue()
	{
		Init2 ();
		isGameOver = false;
	}

	private void OnGameOver()
	{
		// A short shake: an eased rotation about local X, repeated 4 times.
		LeanTween.rotateAroundLocal (gameObject, Vector3.right, 0.5f, 0.12f).setEase(LeanTweenType.easeShake).setLoopClamp().setRepeat(4);
		isGameOver = true;
	}

	/// <summary>
	/// Starts true, so the camera stays still until a start or continue event.
	/// </summary>
	private bool isGameOver = true;

	void LateUpdate()
	{
		if (isGameOver)
			return;
		if (!target)
			return;

		wantedHeight = target.transform.position.y + height;
		wantedDistanceZ = target.transform.position.z + distanceZ;
		wantedDistanceX = target.transform.position.x + distanceX;

		currentHeight = transform.position.y;
		currentDistanceZ = transform.position.z;
		currentDistanceX = transform.position.x;

		// Lerp with t = damping × deltaTime closes a fraction of the gap each frame. At 60 fps
		// that is about 1.7% for height and Z, and 2.5% for X.
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		currentDistanceZ = Mathf.Lerp (currentDistanceZ, wantedDistanceZ, ZdistanceDamping * Time.deltaTime);
		currentDistanceX = Mathf.Lerp (currentDistanceX, wantedDistanceX, XdistanceDamping * Time.deltaTime);

		// While the smoothed height is at or below 6, for example when the ball falls, the frame
		// skips placement, sway and colour timing alike.
		if (currentHeight <= 6.0f)
			return;
		position.Set (currentDistanceX, currentHeight, currentDistanceZ);
		transform.position = position;

		// After 3 seconds, pitch swings 30±6 degrees and roll ±4 degrees at different rates (1 and
		// 1.2 rad/s), so the two do not move in step.
		if (currTime > timeToStartRotate) {
			angle1 += Time.deltaTime;
			angle2 += Time.deltaTime * 1.2f;
			rotation = Quaternion.Euler (30 + Mathf.Cos (angle1) * 6, 300, Mathf.Sin (angle2) * 4);
			transform.rotation = rotation;
		} else
			currTime += Time.deltaTime;

		colorTime += Time.deltaTime;

		// The else-if chain starts at most one tween per frame. Each stage fires once, because its
		// flag is cleared only in Init. At 101 s, for example, stage one is already flagged, so
		// stage two fires.
		if (colorTime > 50 && !changedColor1) {
			changedColor1 = true;
			LeanTween.value (gameObject, updateColor, bgColor0, bgColor1, 0.6f).setEase (LeanTweenType.easeOutQuad);
		} else if (colorTime > 100 && !changedColor2) {
			changedColor2 = true;
			LeanTween.value (gameObject, updateColor, bgColor1, bgColor2, 0.6f).setEase (LeanTweenType.easeOutQuad); 
		} else if (colorTime > 200 && !changedColor3) {
			changedColor3 = true;
			LeanTween.value (gameObject, updateColor, bgColor2, bgColor3, 0.6f).setEase (LeanTweenType.easeOutQuad); 
		} else if (colorTime > 300 && !changedColor4) {
			changedColor4 = true;
			LeanTween.value (gameObject, updateColor, bgColor3, bgColor4, 0.6f).setEase (LeanTweenType.easeOutQuad); 
		} else if (colorTime > 400 && !changedColor5) {
			changedColor5 = true;
			LeanTween.value (gameObject, updateColor, bgColor4, bgColor5, 0.6f).setEase (LeanTweenType.easeOutQuad); 
		}
	}

	/// <summary>
	/// Callback that LeanTween.value feeds the interpolated colour each frame.
	/// </summary>
	private void updateColor(Color color)
	{
		GetComponent<Camera> ().backgroundColor = color;
	}
}
