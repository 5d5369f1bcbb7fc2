/*
 * Builds the track from pooled level items spaced 3 units apart along Z and recycles them as the
 * ball passes. A rebuild despawns every object tagged LevelItem and spawns 30 new ones. After
 * that, each item that LevelItem reports as passed is moved 3 units beyond the last placed one, so
 * the track keeps extending. prevLevelItemPos is the cursor shared by both paths. Pools for
 * powerup effects and text are also created here.
 */
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
	public GameObject[] levelItems;
	public GameObject effect;
	public GameObject text;

	private GameObject[]  currLevelItems;
	private int maxLevelItems = 30;

	private Vector3 currLevelItemPos = new Vector3();
	private Vector3 prevLevelItemPos = new Vector3();

	private bool isForward;

	/// <summary>
	/// Home rebuilds only when this is set and then clears it. Start rebuilds when it is set and
	/// then sets it. So the start that follows home reuses the track the home screen built, while a
	/// later start or continue rebuilds.
	/// </summary>
	private bool needToGenerateLevel = true;

	void Awake()
	{
		// Every prefab goes to CreatePool under the same key, LevelItem.Type, each with 30 slots.
		for (int i = 0; i < levelItems.Length; i++) {
			ObjectPool objectPool = new ObjectPool (levelItems [i], maxLevelItems, delegate(GameObject obj) {
			});
			ObjectPoolManager.Instance.CreatePool (LevelItem.Type, objectPool);
		}

		ObjectPool effectPool = new ObjectPool (effect, 6, delegate(GameObject obj) {});
		ObjectPoolManager.Instance.CreatePool (PowerupEffect.Type, effectPool);

		ObjectPool textPool = new ObjectPool (text, 1, delegate(GameObject obj) {});		
		ObjectPoolManager.Instance.CreatePool (PowerupText.Type, textPool);

		GameController.OnGameHome += OnGameHome;
		GameController.OnGameStart += OnGameStart;
		GameController.OnGameContinue += OnGameStart;
		GameController.OnLevelItemUpdate += OnLevelItemUpdate;
	}

	void OnDestroy()
	{
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameStart -= OnGameStart;
		GameController.OnGameContinue -= OnGameStart;
		GameController.OnLevelItemUpdate -= OnLevelItemUpdate;
	}

	private void OnGameHome()
	{
	    if (needToGenerateLevel)
		{
			CleanLevelItems ();
			GenerateLevelItems ();
		}
		needToGenerateLevel = false;
	}

	private void OnGameStart()
	{
		if (needToGenerateLevel)
		{
			CleanLevelItems ();
			GenerateLevelItems ();
		}
		needToGenerateLevel = true;
	}

	private void OnLevelItemUpdate(GameObject go)
	{
		// The recycled item goes 3 units past the previous one, and Init then randomises its
		// obstacles.
		currLevelItemPos.Set (prevLevelItemPos.x, prevLevelItemPos.y, prevLevelItemPos.z);
		currLevelItemPos.z += 3;
		go.transform.position = currLevelItemPos;
		prevLevelItemPos.Set (currLevelItemPos.x, currLevelItemPos.y, currLevelItemPos.z);
		go.SendMessage ("Init");
	}

	private void CleanLevelItems()
	{
		try {
			// Resets the cursor so the first item lands at x −1.5, z −12.
			currLevelItemPos.Set (-1.5f, 0, -15);
			prevLevelItemPos.Set (-1.5f, 0, -15);
			currLevelItems = GameObject.FindGameObjectsWithTag ("LevelItem");
			for (int i = 0; i < currLevelItems.Length; i++) {
				ObjectPoolManager.Instance.Despawn (LevelItem.Type, currLevelItems [i]);
			}
		} catch {
			Debug.Log ("Error clean level items");
			// On any exception the game returns to the home screen.
			GameController.GameHome ();
		}
	}

	private void GenerateLevelItems()
	{
		try {
			for (int i = 0; i < maxLevelItems; i++) {
				currLevelItemPos.Set (prevLevelItemPos.x, prevLevelItemPos.y, prevLevelItemPos.z);
				currLevelItemPos.z += 3;
				// Items 0–10 (z −12 to 18) get only the default spikes and no powerup, and later
				// items are randomised.
				if (i > 10)
					ObjectPoolManager.Instance.Spawn (LevelItem.Type, currLevelItemPos).SendMessage ("Init");
				else
					ObjectPoolManager.Instance.Spawn (LevelItem.Type, currLevelItemPos).SendMessage ("HideAll");
				prevLevelItemPos.Set (currLevelItemPos.x, currLevelItemPos.y, currLevelItemPos.z);
			}
		} catch {
			Debug.Log ("Error generate level items");
			GameController.GameHome ();
		}
	}

	private GameObject getLevelItem()
	{
		return levelItems [0];

	}
}
