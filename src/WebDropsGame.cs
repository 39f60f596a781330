/*
 * Runs a catch game in which the player drags a flower sideways to collect drops falling from
 * random points. Setup builds a pool of 10 drops, each linked to this game and to the flower and
 * bottom colliders. Update releases the first free drop at intervals that shrink over time.
 * DropCollected fills the progress bar until 30 drops are caught. DropMissed takes a heart and
 * restarts the round via Init after three misses. OnClose returns all pooled drops to the idle
 * state.
 */
using UnityEngine;

public class WebDropsGame : MiniGame {

	public GameObject spray;
	public GameObject progress;
	public GameObject heart1;
	public GameObject heart2;
	public GameObject heart3;

	public GameObject flower;
	public GameObject flowerCollider;
	public GameObject bottomCollider;

	public GameObject[] dropPoints;

	GameObject[] drops;

	/// <summary>
	/// World x limits the flower's left and right edges are held between.
	/// </summary>
	float leftBorder = 1.318457f;
	float rightBorder = 8.918447f;

	float timer;
	float nextTime;
	/// <summary>
	/// Counts released drops and sets the spawn interval.
	/// </summary>
	int falledDrops;

	int finishDrops;
	int lifes;
	int currentDrop;
	int collectedDrops;
	int dropsPoolQuantity;

	public override void Setup()
	{
		base.Setup();
		flower.GetComponent<DraggingController>().useDelta = true;
		flower.GetComponent<DraggingController>().OnDragging = OnDragging;
		dropsPoolQuantity = 10;
		drops = new GameObject[dropsPoolQuantity];
		
		for (int i = 0; i < dropsPoolQuantity; i++)
		{
			drops[i] = Instantiate(Resources.Load("Stage7/Prefabs/kaplya-padaet")) as GameObject;
			drops[i].GetComponent<Drop>().webDropsGame = this;
			drops[i].transform.parent = gameObject.transform;
			drops[i].GetComponent<Drop>().bottomCollider = bottomCollider.GetComponent<BoxCollider2D>();
			drops[i].GetComponent<Drop>().flowerCollider = flowerCollider.GetComponent<BoxCollider2D>();
		}
	}
	
	public override void Init()
	{
		// The bar's y scale is the fraction collected, so it starts at zero.
		progress.transform.localScale = Vector3.zero;
		falledDrops = 0;
		finishDrops = 30;
		collectedDrops = 0;
		lifes = 3;
		timer = 0;
		heart1.GetComponent<SpriteController>().Alpha = 1.0f;
		heart2.GetComponent<SpriteController>().Alpha = 1.0f;
		heart3.GetComponent<SpriteController>().Alpha = 1.0f;

		// The first drop comes after 1 second and later ones follow the formula in Update.
		nextTime = 1.0f;
	}

	public override void OnClose()
	{
		base.OnClose();

		for (int i = 0; i < dropsPoolQuantity; i++)
		{
			drops[i].GetComponent<Drop>().used = false;
			drops[i].GetComponent<SpriteController>().Alpha = 0;
			drops[i].GetComponent<Rigidbody2D>().gravityScale = 0;
			drops[i].GetComponent<BoxCollider2D>().enabled = false;
		}	
	}
	
	void Update()
	{
		timer += Time.deltaTime;
		
		// Spawning stops once the goal is reached.
		if (timer > nextTime && collectedDrops < finishDrops)
		{
			timer = 0;
			falledDrops++;
			// Each release shortens the wait by 0.1 seconds from 3, with a floor of 0.5. For
			// example, after one drop it is 2.9 s, and from 25 drops on it is 0.5 s.
			nextTime = Mathf.Max(3.0f - falledDrops * 0.1f, 0.5f);

			// If all 10 pooled drops are in use, this tick releases nothing but the timer still
			// resets.
			for (int i = 0; i < dropsPoolQuantity; i++)
				if (!drops[i].GetComponent<Drop>().used)
				{
					drops[i].GetComponent<Drop>().Init(dropPoints[Random.Range(0, dropPoints.Length)].transform.position);
					break;
				}
		}
	}
	
	/// <summary>
	/// Clamps the flower so its left edge stays at or right of leftBorder and its right edge (x
	/// plus sprite width) at or left of rightBorder. Only x changes.
	/// </summary>
	void OnDragging(GameObject sender, Vector2 point)
	{
		Vector3 currentSize = sender.GetComponent<SpriteRenderer>().sprite.bounds.size;
		
		if (point.x < leftBorder)
			point.x = leftBorder;
		
		if (point.x + currentSize.x > rightBorder)
			point.x = rightBorder - currentSize.x;
		
		sender.transform.position = new Vector3(point.x, sender.transform.position.y, 0);
	}

	public void DropCollected()
	{
		spray.GetComponent<Animator>().Play("spray");
		(Singleton<SceneManager>.Instance.GetSoundManager() as SoundManager7).MakeDropSound();
		collectedDrops++;
		// Capped at 1 so extra catches cannot overgrow the bar. For example, 15 of 30 gives 0.5.
		progress.transform.localScale = new Vector3(1.0f, Mathf.Min (1.0f, 1.0f * collectedDrops / finishDrops), 1.0f);
		
		// Uses equality so the completion runs once, on exactly the 30th catch.
		if (collectedDrops == finishDrops)
		{
			closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();
			Singleton<GameStatesManager>.Instance.GoToNextGameState();
		}
	}
	
	public void DropMissed()
	{
		// Misses after the goal is reached cost nothing.
		if (collectedDrops >= finishDrops)
			return;
		
		lifes--;

		if (lifes <= 0)
		{
			Singleton<SceneManager>.Instance.GetSoundManager().MakeErrorSound();
			// Losing the last life restarts the count, lives and hearts through Init.
			Init();
		}
		else
		{
			// Hearts hide from heart1 downward. For example, with 2 lives, heart3 and heart2 show
			// and heart1 hides.
			heart3.GetComponent<SpriteController>().Alpha = (lifes > 0 ? 1 : 0);
			heart2.GetComponent<SpriteController>().Alpha = (lifes > 1 ? 1 : 0);
			heart1.GetComponent<SpriteController>().Alpha = (lifes > 2 ? 1 : 0);
		}
	}
}
