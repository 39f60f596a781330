/*
 * Runs a ten-by-ten five-in-a-row game in which the player's clicks place chips and the code
 * answers with its own. A click writes 1 into board and spawns a chip. SetChip slides each chip in
 * from the board edge, and its tween calls NextTurn when it finishes. NextTurn checks for a line
 * of five and empties a full board. On the bot's turn it uses ProcessDirection to block the
 * player's most dangerous run, writes 2, and slides in a chip whose tween calls NextTurn again to
 * re-enable input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class GameShashkiController : MiniGame
{
	/// <summary>
	/// Parent of every spawned chip, so a bot win can clear them all by emptying it.
	/// </summary>
	Transform runtime;
	bool isEnemyTurn;
	bool isInterfaceEnabled;
	/// <summary>
	/// Cell values are 0 for empty, 1 for player and 2 for bot, indexed [x, y].
	/// </summary>
	int[,] board;
	/// <summary>
	/// These hold the best run found during one bot turn. They are reset at the start of each scan.
	/// </summary>
	int dangerousLength;
	Vector2 firstUnclosedEnd;
	Vector2 secondUnclosedEnd;
	/// <summary>
	/// Marker for no cell, placed outside the 0..9 range so it never equals a real cell.
	/// </summary>
	Vector2 badVector;
	List<GameObject> chips;
	GameObject completeButton;
	public GameObject finalCutScene;
	
	public GameObject firstHint;
	public GameObject secondHint;
	public GameObject thirdHint;
	/// <summary>
	/// Keeps the hint sequence to the first Init only.
	/// </summary>
	bool hintShown;

	public override void Setup()
	{
		base.Setup();
		
		badVector = new Vector2(-10, -10);
		board = new int[10, 10];
		runtime = GameObject.Find("Runtime_Shashki").transform;
		transform.ChildWithName("blackTransparencyQuad").GetComponent<ClickController>().OnClick = OnBoardClick;
		chips = new List<GameObject>();

		firstHint.GetComponent<SpriteController>().Alpha = 0f;
		secondHint.GetComponent<SpriteController>().Alpha = 0f;
		thirdHint.GetComponent<SpriteController>().Alpha = 0f;
	}
	
	public override void Init()
	{
		if (!hintShown)
		{
			hintShown = true;
			StartCoroutine("ShowHint");
		}
	}
	
	
	IEnumerator ShowHint()
	{
		yield return new WaitForSeconds(1);
		HOTween.To(firstHint.GetComponent<SpriteController>(), 0.5f, new TweenParms().Prop("Alpha", 1));
		yield return new WaitForSeconds(2);
		HOTween.To(firstHint.GetComponent<SpriteController>(), 0.5f, new TweenParms().Prop("Alpha", 0));
		HOTween.To(secondHint.GetComponent<SpriteController>(), 0.5f, new TweenParms().Prop("Alpha", 1));
		yield return new WaitForSeconds(2);
		HOTween.To(secondHint.GetComponent<SpriteController>(), 0.5f, new TweenParms().Prop("Alpha", 0));
		HOTween.To(thirdHint.GetComponent<SpriteController>(), 0.5f, new TweenParms().Prop("Alpha", 1));
		yield return new WaitForSeconds(2);
		HOTween.To(thirdHint.GetComponent<SpriteController>(), 0.5f, new TweenParms().Prop("Alpha", 0));
		
		// Input stays off until all three hints have faded in and out, about 7 seconds after Init.
		isInterfaceEnabled = true;
	}

	void OnBoardClick(GameObject sender, Vector2 point)
	{
		if (!isInterfaceEnabled)
			return;

		// Maps a world click to a cell, assuming columns 59 units and rows 60 units apart from
		// origin (247,115) in hundredths; the +30 shifts the click by about half a cell so it
		// rounds to the nearest cell. A click outside the grid gives an index outside 0..9 and is
		// ignored.
		int x = ((int) (point.x * 100 + 30) - 247) / 59;
		int y = ((int) (point.y * 100 + 30) - 115) / 60;
		
		// Clicks on occupied cells are dropped without using up the turn.
		if (!isPointInBoard(x, y) || board[x, y] != 0)
			return;
		
		
		// Input stays locked until the chip tween ends and the bot's reply has finished.
		isInterfaceEnabled = false;

		board[x, y] = 1;
		isEnemyTurn = !isEnemyTurn;
		
		Singleton<SceneManager>.Instance.GetSoundManager().MakeFound3Sound();

		
		// Picks prefab variant 1 or 2 with roughly even odds.
		int currentIndex = Random.Range(-10.0f, 10.0f) < 0 ? 1 : 2;
		
		GameObject newChip = Instantiate(Resources.Load("Stage7/Prefabs/shashki_ulitka" + currentIndex)) as GameObject;
		newChip.transform.parent = runtime;
		SetChip(newChip.transform, x, y);
		
		chips.Add(newChip);
	}
	
	/// <summary>
	/// Starts the chip where the line from the board centre (4.5, 4.5) through the cell meets the
	/// board edge, then tweens it into the cell. For example, cell (3,1) gives k = -3.5/-1.5 ≈
	/// 2.333 and b = 4.5 - 2.333*4.5 = -6. The first branch then gives -b/k ≈ 2.571, so the chip
	/// starts at (2.571, 0) and slides to (3, 1).
	/// </summary>
	void SetChip(Transform chip, int x, int y)
	{
		float correctedX = x;
		float correctedY = y;
		
		
		// For integer cells x is never 4.5, so k is always a finite slope.
		float k = (correctedY - 4.5f) / (correctedX - 4.5f);
		
		float b = 4.5f - k * 4.5f;
		
		// Each block handles one quadrant and picks whichever edge, horizontal or vertical, the
		// line reaches first on the cell's side.
		if (x < 5 && correctedY < 5)
		{
			if ((0 - b)/k >= 0)
			{
				correctedX = - b / k;
				correctedY = 0;
			}
			else
			{
				correctedX = 0;
				correctedY = b;
			}
		}
		
		if (x < 5 && correctedY >= 5)
		{
			if ((9 - b)/k >= 0)
			{
				correctedX = (9 - b) / k;
				correctedY = 9;
			}
			else
			{
				correctedX = 0;
				correctedY = b;
			}
		}
		
		if (x >= 5 && correctedY >= 5)
		{
			if ((9 - b)/k <= 9)
			{
				correctedX = (9 - b) / k;
				correctedY = 9;
			}
			else
			{
				correctedX = 9;
				correctedY = k * 9 + b;
			}
		}
		
		if (x >= 5 && correctedY < 5)
		{
			if ((0 - b)/k <= 9)
			{
				correctedX = (0 - b) / k;
				correctedY = 0;
			}
			else
			{
				correctedX = 9;
				correctedY = k * 9 + b; 
			}
		}
		
		chip.position = new Vector3((247 + correctedX * 59) / 100.0f, (115 + correctedY * 60) / 100.0f, 0);		
		
		// NextTurn runs only when this tween completes, so turns are driven by animation timing.
		HOTween.To(chip, 0.3f, new TweenParms().Prop("position", new Vector3((247 + x * 59) / 100.0f, (115 + y * 60) / 100.0f, 0)).Ease(EaseType.EaseOutSine).OnComplete(NextTurn));
	}
	
	/// <summary>
	/// Tests every occupied cell in the four line directions: horizontal, vertical and the two
	/// diagonals.
	/// </summary>
	bool CheckWin()
	{
		for (int i = 0; i < 10; i++)
			for (int j = 0; j < 10; j++)
			{
				if (board[i, j] == 0)
					continue;
				
				if (CheckWin(i, j, 1, 0, board[i, j]))
					return true;
				
				if (CheckWin(i, j, 0, 1, board[i, j]))
					return true;
				
				if (CheckWin(i, j, 1, 1, board[i, j]))
					return true;
				
				if (CheckWin(i, j, -1, 1, board[i, j]))
					return true;
			}
		
		
		return false;
	}
	
	/// <summary>
	/// Walks back to the start of the run of value that contains (x, y), then counts forward along
	/// it. Five or more ends the game for the player, or resets the board for the bot.
	/// </summary>
	bool CheckWin(int x, int y, int dx, int dy, int value)
	{
		while (isPointInBoard(x, y))
		{
			if (board[x, y] == value)
			{
				x -= dx;
				y -= dy;
			}
			else
				break;
		}
		
		// Steps back onto the first cell of the run after the walk has overshot it.
		x += dx;
		y += dy;
		
		int counter = 0;
		
		while (isPointInBoard(x, y))
		{
			if (board[x, y] == value)
			{
				counter++;
				x += dx;
				y += dy;
			}
			else
				break;
		}
		
		
		
		if (counter >= 5)
		{
			if (value == 1)
			{
				closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();
				Singleton<GameStatesManager>.Instance.GoToNextGameState();
				isInterfaceEnabled = false;
				return true;
			}
			else
			{
				// On a bot win, the chips are detached before Destroy so that childCount drops at
				// once and the loop ends.
				while (runtime.childCount != 0)
				{
					GameObject currentChild = runtime.GetChild(0).gameObject;
					currentChild.transform.parent = null;
					Destroy(currentChild);
				}
				
				for (int i = 0; i < 10; i++)
					for (int j = 0; j < 10; j++)
						board[i, j] = 0;
				
				isEnemyTurn = false;
				
				Singleton<SceneManager>.Instance.GetSoundManager().MakeErrorSound();
				
				// Returning false lets NextTurn go on with an empty board, and with isEnemyTurn
				// false it re-enables input.
				return false;
			}
		}
		else
			return false;
	}
	
	void CheckBoardFullfilling()
	{
		int counter = 0;
		
		for (int i = 0; i < 10; i++)
			for (int j = 0; j < 10; j++)
				if (board[i, j] != 0)
					counter++;
		
		// With all 100 cells taken and no winner, the game starts over from an empty board.
		if (counter == 100)
		{
			Singleton<SceneManager>.Instance.GetSoundManager().MakeErrorSound();
			for (int i = 0; i < 10; i++)
				for (int j = 0; j < 10; j++)
					board[i, j] = 0;
			
			foreach (GameObject currentObject in chips)
				Destroy(currentObject);
			
			chips = new List<GameObject>();
		}
	}
	
	void NextTurn()
	{
		if (CheckWin())
			return;
		
		CheckBoardFullfilling();
		
		// The scan considers only the player's stones, so the bot only blocks and never builds its
		// own line.
		if (isEnemyTurn)
		{
			dangerousLength = 0;
			
			firstUnclosedEnd = badVector;
			secondUnclosedEnd = badVector;
			
			for (int x = 0; x < 10; x++)
				for (int y = 0; y < 10; y++)
				{
					if (board[x, y] == 1)
					{
						ProcessDirection(x, y, 1, 0);
						ProcessDirection(x, y, 0, 1);
						ProcessDirection(x, y, 1, 1);
						ProcessDirection(x, y, -1, 1);
					}
				}
			
			// With no open end found the reply falls back to the first empty cell from (0,0); a
			// full board was emptied above.
			int answerPointX = 0;
			int answerPointY = 0;
			
			// The first open end is preferred; the second is used when the run is closed on that
			// side.
			if (firstUnclosedEnd != badVector)
			{
				answerPointX = (int) firstUnclosedEnd.x;
				answerPointY = (int) firstUnclosedEnd.y;
			}
			else
				if (secondUnclosedEnd != badVector)
			{
				answerPointX = (int) secondUnclosedEnd.x;
				answerPointY = (int) secondUnclosedEnd.y;
			}
			// If the chosen cell is taken, cells are tried in order (0,1), (0,2) … (1,0) … with x
			// = i/10 and y = i%10 until an empty one is found.
			for (int i = 1; board[answerPointX, answerPointY] != 0; i++)
			{
				answerPointX = i / 10;
				answerPointY = i % 10;
			}

			board[answerPointX, answerPointY] = 2;
			
			// Flips back to the player's turn, so the next NextTurn call enables input instead of
			// moving again.
			isEnemyTurn = !isEnemyTurn;

			
			int currentIndex = Random.Range(-10.0f, 10.0f) < 0 ? 1 : 2;
			
			GameObject currentChip = Instantiate(Resources.Load("Stage7/Prefabs/shashki_zhuk" + currentIndex)) as GameObject;
			currentChip.transform.parent = runtime;
			
			SetChip(currentChip.transform, answerPointX, answerPointY);
			
			chips.Add(currentChip);
		}
		else
		{
			isInterfaceEnabled = true;
		}
	}
	
	
	bool isPointInBoard(int x, int y)
	{
		return (x >= 0) && (x < 10) && (y >= 0) && (y < 10);
	}

	/// <summary>
	/// Measures the player's run through (x, y) along (dx, dy) and records its empty end cells. An
	/// end at the board edge or against a bot stone stays badVector. For example, stones at (3,3),
	/// (4,3), (5,3) with (2,3) empty and a bot stone at (6,3) give length 3 with only firstEnd set.
	/// </summary>
	void ProcessDirection(int x, int y, int dx, int dy)
	{
		Vector2 firstEnd = badVector;
		Vector2 secondEnd = badVector;
		
		while (isPointInBoard(x, y))
		{
			if (board[x, y] == 1)
			{
				x -= dx;
				y -= dy;
			}
			else
			{
				if (board[x, y] == 0)
					firstEnd = new Vector2(x, y);
				
				break;
			}
		}
		
		x += dx;
		y += dy;
		
		int length = 0;
		
		while (isPointInBoard(x, y))
		{
			if (board[x, y] == 1)
			{
				length++;
				x += dx;
				y += dy;
			}
			else
			{
				if (board[x, y] == 0)
					secondEnd = new Vector2(x, y);
				
				break;
			}
		}
		
		int unclosedEnds = (firstEnd != badVector? 1 : 0) + (secondEnd != badVector? 1 : 0);
		
		int dangerousEnds = (firstUnclosedEnd != badVector? 1 : 0) + (secondUnclosedEnd != badVector? 1 : 0);
		
		// A run blocked on both ends counts as length 0, so it is never chosen to block.
		if (unclosedEnds == 0)
			length = 0;
		
		// A longer run replaces the best one. An equal run replaces it only if it has more open
		// ends.
		if (length > dangerousLength)
		{
			dangerousLength = length;
			
			firstUnclosedEnd = firstEnd;
			secondUnclosedEnd = secondEnd;
		}
		else
			if (length == dangerousLength && unclosedEnds > dangerousEnds)
		{
			dangerousLength = length;
			
			firstUnclosedEnd = firstEnd;
			secondUnclosedEnd = secondEnd;
		}
	}
	
	public override void OnClose()
	{
		base.OnClose();		
		
		// The cut scene plays on close once a win has moved the state past the minigame, and only
		// while Persistent.SaveActive is set.
		if (Singleton<GameStatesManager>.Instance.currentState != GameStatesManager.States.Stage7_BugsVsSnailsMinigame) 
			if (Persistent.SaveActive)
				finalCutScene.GetComponent<FinalCutScene7>().PlayCutScene();
	}
}
