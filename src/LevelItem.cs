/*
 * One track segment with a powerup and alternative top and bottom spikes. Init randomises which of
 * them show, and HideAll shows the default pair; LevelGenerator calls both by name through
 * SendMessage. While the game runs, Update asks GameController to recycle the segment once the
 * ball is more than 16 units past it in Z. isRemoved limits that request to once per placement.
 */
using UnityEngine;

public class LevelItem : MonoBehaviour {

	public const string Type = "level_item";

	private GameObject ball;
	private float lengToBall;
	private bool isRemoved;
	private bool gameStart;

	public GameObject powerup;
	public GameObject topSpike1;
	public GameObject topSpike2;
	public GameObject bottomSpike1;
	public GameObject bottomSpike2;

	void Awake()
	{	
		ball = GameObject.FindGameObjectWithTag ("Ball");

		GameController.OnGameHome += OnGameHome;
		GameController.OnGameStart += OnGameStart;
		GameController.OnGameContinue += OnGameStart;
		GameController.OnGameOver += OnGameOver;
	}

	void OnDestroy()
	{
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameStart -= OnGameStart;
		GameController.OnGameContinue -= OnGameStart;
		GameController.OnGameOver -= OnGameOver;
	}

	private int roll;

	private void Init()
	{
		isRemoved = false;
		powerup.SetActive (false);
		topSpike1.SetActive (false);
		topSpike2.SetActive (false);
		bottomSpike1.SetActive (false);
		bottomSpike2.SetActive (false);

		// The integer Range excludes 8, so there is a 1 in 8 chance of a powerup with the default
		// spikes.
		roll = UnityEngine.Random.Range (0, 8);
		if (roll == 0) {
			powerup.SetActive (true);
			topSpike1.SetActive (true);
			bottomSpike1.SetActive (true);
			powerup.SendMessage ("UpdateState");
			return;
		}

		roll = UnityEngine.Random.Range (0, 10);
		// Rolls 0–7 (8 in 10) choose the first spike and 8–9 choose the second. The bottom side
		// repeats this below.
		if (roll <= 7)
			topSpike1.SetActive (true);
		else
			topSpike2.SetActive (true);

		roll = UnityEngine.Random.Range (0, 10);
		if (roll <= 7)
			bottomSpike1.SetActive (true);
		else
			bottomSpike2.SetActive (true);
	}

	private void HideAll()
	{
		isRemoved = false;
		powerup.SetActive (false);
		topSpike1.SetActive (true);
		topSpike2.SetActive (false);
		bottomSpike1.SetActive (true);
		bottomSpike2.SetActive (false);
	}

	void Update()
	{

		if (ball == null || !gameStart)
			return;
		// Positive when the ball is ahead, that is, at a greater Z.
		lengToBall = (ball.transform.position - transform.position).z;	
		if (lengToBall > 16 && !isRemoved) {
			isRemoved = true;
			GameController.LevelItemUpdate (gameObject);
		}
	}

	private void OnGameHome()
	{
		gameStart = false;
	}

	private void OnGameStart()
	{
		gameStart = true;
	}

	private void OnGameOver()
	{
		gameStart = false;
	}
}
