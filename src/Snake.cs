/*
 * Runs a snake game on a 14 by 14 grid whose first cell sits at (left, top). Setup builds a fixed
 * pool of 17 segments; index 0 holds whichever of four head objects matches the direction, and
 * counter says how many segments are in play. The button handlers only change the direction, while
 * Update steps the snake one cell every 0.3 s, grows it on each pearl and calls Loss on a wall or
 * self hit. Winning advances the game state, which lets OnClose start the final cut scene.
 */
using UnityEngine;

public class Snake : MiniGame {
	
	/// <summary>
	/// Cell spacing in world units; cell (x, y) sits at (left + x * 0.37, top - y * 0.37), so y
	/// grows downward.
	/// </summary>
	private static float pearlRadius = 0.37f;
	
	private static float left = 1.721794f;
	private static float top = 6.554598f;
	
	private static int width = 14;
	private static int height = 14;
	
	private static int snakeLength = 17;

	public enum States {
		Start,
		ToLeft,
		ToRight,
		ToTop,
		ToBottom
	};
	
	private GameObject []snake;
	private int counter;
	private GameObject container;

	private States state;
	
	private GameObject nextPearl;
	private GameObject headLeft;
	private GameObject headRight;
	private GameObject headUp;
	private GameObject headDown;

	private float timer = 0;
	private float bigTimer = 0f;
	public GameObject finalCutScene;
	
	public override void Setup() {
		base.Setup ();
		
		container = GameObject.Find("fon snake");
		GameObject.Find("snake left").GetComponent<ButtonController>().OnClick = OnLeftTouch;
		GameObject.Find("snake right").GetComponent<ButtonController>().OnClick = OnRightTouch;
		GameObject.Find("snake up").GetComponent<ButtonController>().OnClick = OnTopTouch;
		GameObject.Find("snake down").GetComponent<ButtonController>().OnClick = OnBottomTouch;
		
		headLeft = GameObject.Find("snake head left");
		headRight = GameObject.Find("snake head right");
		headUp = GameObject.Find("snake head up");
		headDown = GameObject.Find("snake head down");
		
		snake = new GameObject[snakeLength];
		snake[0] = headLeft;
		
		headRight.GetComponent<SpriteController>().Alpha = 0;
		headUp.GetComponent<SpriteController>().Alpha = 0;
		headDown.GetComponent<SpriteController>().Alpha = 0;

		nextPearl = transform.ChildWithName("sharik").gameObject;
		
		for(int i = 1; i < snakeLength; i++) {
			snake[i] = (GameObject)Instantiate(Resources.Load("Stage5/Prefabs/snake body"));
			snake[i].transform.parent = container.transform;
		}
	}
	
	/// <summary>
	/// Places three visible segments in a row on the top edge, with the head at column 0 and the
	/// body at columns 1 and 2. Unused segments are hidden but keep their old positions, and the
	/// Start state holds the snake still.
	/// </summary>
	public override void Init() {
		state = States.Start;
		counter = 3;
		
		for(int i = 0; i < snakeLength; i++) {
			GameObject obj = snake[i];
			obj.GetComponent<SpriteController>().Alpha = i < counter ? 1 : 0 ;
			if(i < counter)
				obj.transform.position = new Vector3(left + i * pearlRadius, top - 0 * pearlRadius);
		}
		
		SetupHead();
		
		PutNextPearl();
	}

	public override void OnClose ()
	{
		base.OnClose ();
		// Once the snake game is won the state has moved on, so closing the game with saving
		// active plays the final cut scene.
		if (Singleton<GameStatesManager>.Instance.currentState != GameStatesManager.States.Stage5_SnakeMinigame
		&& Persistent.SaveActive)
		{
			finalCutScene.GetComponent <FinalCutScene5>().PlayCutScene();
		}
	}

	/// <summary>
	/// Replaces the head at index 0 with the head object for the current direction, moving it to
	/// the old head's spot and hiding the old one; Start uses the left-facing head.
	/// </summary>
	private void SetupHead() {
		switch(state) {
		case States.Start:
		case States.ToLeft: {
			GameObject head = snake[0];
			head.GetComponent<SpriteController>().Alpha = 0;
			
			headLeft.GetComponent<SpriteController>().Alpha = 1;
			headLeft.transform.position = head.transform.position;
			snake[0] = headLeft;
			} break;
		case States.ToRight: {
			GameObject head = snake[0];
			head.GetComponent<SpriteController>().Alpha = 0;
			
			headRight.GetComponent<SpriteController>().Alpha = 1;
			headRight.transform.position = head.transform.position;
			snake[0] = headRight;
			} break;
		case States.ToTop: {
			GameObject head = snake[0];
			head.GetComponent<SpriteController>().Alpha = 0;
			
			headUp.GetComponent<SpriteController>().Alpha = 1;
			headUp.transform.position = head.transform.position;
			snake[0] = headUp;
			} break;
		case States.ToBottom: {
			GameObject head = snake[0];
			head.GetComponent<SpriteController>().Alpha = 0;
			
			headDown.GetComponent<SpriteController>().Alpha = 1;
			headDown.transform.position = head.transform.position;
			snake[0] = headDown;
			} break;
		}
	}
	
	private void PutNextPearl() {
		for(;;) {
			// Picks a random cell and retries until no segment in play covers it; with at most 17
			// segments on 196 cells a free cell is always found.
			int x = (int)(Random.value * width);
			int y = (int)(Random.value * height);
			
			bool get = true;
			for(int i = 0; i < counter; i++) {
				GameObject obj = snake[i];
				// This is also what makes a newly grown segment visible, since Update raises
				// counter without setting its alpha.
				obj.GetComponent<SpriteController>().Alpha = i < counter ? 1 : 0 ;
				if(IsEqual(obj.transform.position.x, left + x * pearlRadius))
					if(IsEqual(obj.transform.position.y, top - y * pearlRadius))
						get = false;
			}
			
			Debug.Log(string.Format("{0},{1}", x, y));
			
			if(get) {
				nextPearl.transform.position = new Vector3(left + x * pearlRadius, top - y * pearlRadius, 0);
				Debug.Log(string.Format("{0},{1},{2},{3},{4}", left, top, pearlRadius, nextPearl.transform.position.x, nextPearl.transform.position.y));
				break;
			}
		}
	}
	
	/// <summary>
	/// Positions are built from repeated 0.37 steps, so cells are compared with a 0.001 tolerance
	/// rather than exactly.
	/// </summary>
	private bool IsEqual(float value1, float value2) {
		return Mathf.Abs(value1 - value2) < 0.001f;
	}
	
	void Update () {
		timer += Time.deltaTime;
		bigTimer += Time.deltaTime;
		// Steps once every 0.3 s and stops for good once counter reaches 17.
		if(timer > 0.3f && counter != snakeLength) {
			timer = 0;
			GameObject currentHead = snake[0];
			float x = currentHead.transform.position.x;
			float y = currentHead.transform.position.y;

			// Works out the next head cell, and leaving the grid is a loss. E.g. from the start,
			// with the head at column 0, a step left gives x = left - 0.37 < left and a step up
			// gives y = top + 0.37 > top.
			switch(state) {
			case States.ToLeft: {
				x -= pearlRadius;
				if(x < left) {
					Loss();
					return;
				}
				} break;
				
			case States.ToRight: {
				x += pearlRadius;
				if(x > left + (width - 1) * pearlRadius) {
					Loss();
					return;
				}
				} break;
				
			case States.ToTop: {
				y += pearlRadius;
				if(y > top) {
					Loss();
					return;
				}
				} break;
				
			case States.ToBottom: {
				y -= pearlRadius;
				if(y < top - (height - 1) * pearlRadius) {
					Loss();
					return;
				}
				} break;
			}
			
			// In the Start state the next cell equals the head's own, so nothing moves.
			if(!IsEqual(currentHead.transform.position.x, x) || !IsEqual(currentHead.transform.position.y, y)) {
				if(IsEqual(nextPearl.transform.position.x, x))
					if(IsEqual(nextPearl.transform.position.y, y)) {
						// Growing before the shift lets the new tail segment take the old tail
						// position; it is put there now, as it may still stand where an earlier
						// round left it.
						counter++;
						snake[counter - 1].transform.position = snake[counter - 2].transform.position;
					}
				
				// Checked before the shift, against every segment in play, including a tail just
				// added for a pearl.
				for(int i = 0; i < counter; i++) {
					GameObject obj = snake[i];
					if(IsEqual(obj.transform.position.x, x))
						if(IsEqual(obj.transform.position.y, y)) {
							Loss();
							return;
						}
				}
				
				// Each segment takes the place of the one ahead, starting from the tail, so no
				// position is overwritten before it is copied.
				for(int i = counter - 1; i > 0; i--)
					snake[i].transform.position = snake[i - 1].transform.position;
				currentHead.transform.position = new Vector3(x, y, 0);
				
				if(IsEqual(nextPearl.transform.position.x, x))
					if(IsEqual(nextPearl.transform.position.y, y)) {
						// Eating the pearl at 17 segments wins: the pearl is hidden and the
						// buttons are unhooked, so the snake can no longer turn.
						if(counter == snakeLength) {
							nextPearl.GetComponent<SpriteController>().Alpha = 0;
							
							GameObject.Find("snake left").GetComponent<ButtonController>().OnClick = null;
							GameObject.Find("snake right").GetComponent<ButtonController>().OnClick = null;
							GameObject.Find("snake up").GetComponent<ButtonController>().OnClick = null;
							GameObject.Find("snake down").GetComponent<ButtonController>().OnClick = null;
							closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();
							Singleton<GameStatesManager>.Instance.GoToNextGameState();
						} else {
							Singleton<SceneManager>.Instance.GetSoundManager().MakeFound3Sound();
							PutNextPearl();
						}
					}
			}
		}
	}

	/// <summary>
	/// Plays the error sound and restarts from the three-segment start.
	/// </summary>
	private void Loss() {
		Singleton<SceneManager>.Instance.GetSoundManager().MakeErrorSound();
		Init();
	}

	private void OnLeftTouch(GameObject sender) {
		// Reversing straight into the body is refused.
		if(state != States.ToRight) {
			state = States.ToLeft;
			SetupHead();
		}
	}
	
	private void OnRightTouch(GameObject sender) {
		// Right is also refused from Start, where the body lies to the right of the head.
		if(state != States.ToLeft && state != States.Start) {
			state = States.ToRight;
			SetupHead();
		}
	}
	
	private void OnTopTouch(GameObject sender) {
		if(state != States.ToBottom) {
			state = States.ToTop;
			SetupHead();
		}
	}
	
	private void OnBottomTouch(GameObject sender) {
		if(state != States.ToTop) {
			state = States.ToBottom;
			SetupHead();
		}
	}
}
