/*
 * Opens each mini-game window on top of its stage's objects and wins it with clicks and drags,
 * then checks the state the game moves to. Open and LoadStage build the objects a game's code
 * looks up, Scene.ShowMiniGame brings the window up, and Completed reads whether its complete
 * button has appeared. Some tests reach into private fields by reflection to set up a position or
 * to read one. A few close the window after the win and run on to check the cut scene or the next
 * stage's load. Solve is a breadth-first search whose moves the fox test plays as drags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each mini-game as its window holds it, shown with SceneManager.ShowMiniGame and played with the
/// mouse through EventManager.
/// </summary>
public class MiniGameTests : SceneTest
{
	/// <summary>Builds a stage's common objects and the window, then opens it.</summary>
	static GameObject Open(GameStatesManager.States state, string stage, Type soundManager, Func<GameObject> window)
	{
		// The state is in place before the stage and window are built and shown.
		States.currentState = state;
		GameObject built = null;
		Engine.Load(() =>
		{
			global::Scene.Stage(stage, soundManager);
			built = window();
			// The window is built inactive, so it only comes up through ShowMiniGame.
			built.SetActive(false);
		});
		Engine.Frame();
		Scene.ShowMiniGame(built);
		Engine.Frame();
		return built;
	}

	static bool Completed(GameObject window)
	{
		return window.transform.ChildWithName("complete button").gameObject.activeSelf;
	}

	static GameObject Sized(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
	{
		return global::Scene.Sprite(name, parent, x, y, w, h, 0, components);
	}

	static Vector2 Cell(int x, int y)
	{
		// Column x and row y map to world units, with cells 0.59 wide and 0.60 high starting from
		// (2.47, 1.15), so Cell(2, 2) is (3.65, 2.35).
		return new Vector2((247 + x * 59) / 100f, (115 + y * 60) / 100f);
	}

	static GameObject OpenShashki()
	{
		GameObject window = Open(GameStatesManager.States.Stage7_BugsVsSnailsMinigame, "stage7", typeof(SoundManager7), () =>
		{
			Make("Runtime_Shashki");
			GameObject w = Window("shashki", typeof(GameShashkiController));
			w.AddComponent<GameShashki>();
			Sprite("complete button shashki", w.transform, 9, 1, typeof(ButtonController));
			Sized("blackTransparencyQuad", w.transform, 5.12f, 3.84f, 10.24f, 7.68f, typeof(ClickController));
			GameShashkiController game = w.GetComponent<GameShashkiController>();
			game.firstHint = Make("hint1", w.transform, typeof(SpriteController));
			game.secondHint = Make("hint2", w.transform, typeof(SpriteController));
			game.thirdHint = Make("hint3", w.transform, typeof(SpriteController));
			return w;
		});
		Engine.Run(7.5f);
		return window;
	}

	[Fact]
	public void FiveInARowIsWonByTheChildWhileTheComputerClosesAnOpenLine()
	{
		GameObject window = OpenShashki();
		Transform runtime = GameObject.Find("Runtime_Shashki").transform;
		// The child's moves as column, row pairs. After 4,4 and 3,3 come columns 1, 5, 2 and 4 of
		// row 3, which together with 3,3 fill row 3 from column 1 to 5.
		int[][] moves = { new[] { 4, 4 }, new[] { 3, 3 }, new[] { 1, 3 }, new[] { 5, 3 }, new[] { 2, 3 }, new[] { 4, 3 } };
		for (int i = 0; i < moves.Length; i++)
		{
			Vector2 cell = Cell(moves[i][0], moves[i][1]);
			Click(cell.x, cell.y);
			Engine.Run(1);
			if (i == 1)
			{
				// the diagonal 4,4 - 3,3 is closed at its open end, 2,2
				Transform reply = runtime.GetChild(runtime.childCount - 1);
				// After the second move, the newest child of Runtime_Shashki is the computer's
				// reply.
				Assert.StartsWith("shashki_zhuk", reply.name);
				Assert.Equal((Vector3)Cell(2, 2), reply.position);
			}
		}

		Assert.True(Completed(window));
		Assert.Equal(GameStatesManager.States.Stage7_FinalCutScene, States.currentState);
		// There are eleven chips: the child's six and five replies, so the winning sixth move gets
		// none.
		Assert.Equal(11, runtime.childCount);
	}

	[Fact]
	public void WithEveryLineClosedTheComputerTakesAnEmptyCellAndAClickOffTheGridIsIgnored()
	{
		GameObject window = OpenShashki();
		Transform runtime = GameObject.Find("Runtime_Shashki").transform;
		// (10, 3.84) lies right of the grid, whose last column is at x 7.78, so no chip is placed.
		Click(10, 3.84f);
		Engine.Run(1);
		Assert.Equal(0, runtime.childCount);

		// the child's chips at 0,0 and 9,9 are shut in by the computer's
		int[,] board = (int[,])typeof(GameShashkiController).GetField("board", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window.GetComponent<GameShashkiController>());
		// 1 marks a chip of the child's and 2 a chip of the computer's, so every neighbour of 0,0
		// and of 9,9 holds a 2.
		board[0, 0] = 1;
		board[0, 1] = board[1, 0] = board[1, 1] = board[8, 9] = board[9, 8] = board[8, 8] = 2;
		Vector2 cell = Cell(9, 9);
		Click(cell.x, cell.y);
		Engine.Run(1);
		Assert.Equal(1, board[0, 0]);
		// The reply goes to 0,2, the first free cell after 0,0 and 0,1 along index 0, and its chip
		// is drawn at Cell(0, 2).
		Assert.Equal(2, board[0, 2]);
		Assert.Equal((Vector3)Cell(0, 2), runtime.GetChild(runtime.childCount - 1).position);
	}

	[Fact]
	public void ThirtyDropsCaughtWinAndThreeMissedStartOver()
	{
		GameObject flower = null, progress = null, heart1 = null;
		GameObject window = Open(GameStatesManager.States.Stage7_WebWaterMinigame, "stage7", typeof(SoundManager7), () =>
		{
			GameObject w = Window("web", typeof(WebDropsGame));
			WebDropsGame game = w.GetComponent<WebDropsGame>();
			game.spray = Make("spray", w.transform, typeof(Animator));
			game.progress = progress = Make("progress", w.transform);
			game.heart1 = heart1 = Make("heart1", w.transform, typeof(SpriteController));
			game.heart2 = Make("heart2", w.transform, typeof(SpriteController));
			game.heart3 = Make("heart3", w.transform, typeof(SpriteController));
			game.flower = flower = Sized("flower", w.transform, 4.5f, 2, 1, 0.5f, typeof(DraggingController));
			game.flowerCollider = global::Scene.Make("flower collider", flower.transform, 4.5f, 2, typeof(BoxCollider2D));
			game.flowerCollider.GetComponent<BoxCollider2D>().size = new Vector2(1, 0.3f);
			game.bottomCollider = global::Scene.Make("bottom", w.transform, 5, 0.2f, typeof(BoxCollider2D));
			game.bottomCollider.GetComponent<BoxCollider2D>().size = new Vector2(10, 0.3f);
			// The one drop point is at x 4.5, straight above the flower's start, so drops fall
			// onto the flower until it is moved.
			game.dropPoints = new[] { Make("drop point", w.transform) };
			game.dropPoints[0].transform.position = new Vector3(4.5f, 5, 0);
			return w;
		});

		// progress's y scale grows from 0 as drops are caught, so passing 0.09 shows that some
		// have landed on the flower.
		Assert.True(RunUntil(() => progress.transform.localScale.y > 0.09f, 20));
		// Moving the flower to x 8 takes it out from under the drop point, so the next drops are
		// missed.
		Drag(new Vector2(4.5f, 2), new Vector2(8, 2));
		Assert.True(RunUntil(() => heart1.GetComponent<SpriteController>().Alpha == 0, 20));
		// Further misses bring progress back to 0 and heart1 back to full, with the game starting
		// over.
		Assert.True(RunUntil(() => progress.transform.localScale.y == 0, 20));
		Assert.Equal(1, heart1.GetComponent<SpriteController>().Alpha);

		// The drag starts at 7.9, inside the flower that now sits at x 8, and brings it back under
		// the drop point. Catching then runs until the win, with progress at its full 1.
		Drag(new Vector2(7.9f, 2), new Vector2(4.5f, 2));
		Assert.True(RunUntil(() => Completed(window), 90));
		Assert.Equal(1, progress.transform.localScale.y);
		Assert.Equal(GameStatesManager.States.Stage7_BugsCollection, States.currentState);
	}

	/// <summary>The fewest row swaps and column turns that order the pieces 1 to 6.</summary>
	static List<string> Solve(int[] board)
	{
		// paths maps each board, written as its six digits, to the moves that reach it from the
		// start. A board is queued only on its first visit, so each one is expanded once.
		var paths = new Dictionary<string, List<string>> { { string.Join("", board), new List<string>() } };
		var queue = new Queue<int[]>(new[] { board });
		while (queue.Count > 0)
		{
			int[] b = queue.Dequeue();
			List<string> path = paths[string.Join("", b)];
			// In breadth-first order, the first time 123456 is dequeued its path is one of the
			// shortest.
			if (string.Join("", b) == "123456") return path;
			// The board is three rows of two, with cell index row * 2 + column. Moves 0 to 2 swap
			// the two pieces of that row.
			for (int move = 0; move < 5; move++)
			{
				int[] n = (int[])b.Clone();
				// A column move c puts the middle piece on top, the bottom piece in the middle and
				// the top piece at the bottom. For column 0, 123456 becomes 325416.
				if (move < 3) { n[move * 2] = b[move * 2 + 1]; n[move * 2 + 1] = b[move * 2]; }
				else { int c = move - 3; n[c] = b[2 + c]; n[2 + c] = b[4 + c]; n[4 + c] = b[c]; }
				string key = string.Join("", n);
				if (paths.ContainsKey(key)) continue;
				// Each new board's path copies its parent's and appends the move's name, "row0" to
				// "row2" or "column0" to "column1".
				paths[key] = new List<string>(path) { (move < 3 ? "row" : "column") + (move < 3 ? move : move - 3) };
				queue.Enqueue(n);
			}
		}
		// null is reached only when every board reachable from the start has been seen without
		// 123456.
		return null;
	}

	[Fact]
	public void TheFoxPuzzleSolvedByDragsPlaysTheBeetleScene()
	{
		List<GameObject> squards = new List<GameObject>();
		GameObject girl = null;
		GameObject window = Open(GameStatesManager.States.Stage8_FoxMinigame, "stage8", typeof(SoundManager8), () =>
		{
			Make("FoxCamera");
			GameObject w = Window("fox", typeof(FoxAndCheese));
			FoxAndCheese game = w.GetComponent<FoxAndCheese>();
			// The touch rect spans x 2 to 5.62 and y 1 to 6.43, and every drag below starts inside
			// it.
			game.touchQuad = Sized("touch", w.transform, 3.81f, 3.715f, 3.62f, 5.43f, typeof(DraggingController), typeof(RectFeature));
			game.touchQuad.GetComponent<RectFeature>().rect = new Rect(2, 1, 3.62f, 5.43f);
			for (int i = 0; i < 6; i++)
			{
				squards.Add(Make("squard " + i, w.transform, typeof(SpriteRenderer)));
			}
			// Only the first piece is placed here, on the top-left slot that board() measures
			// from.
			squards[0].transform.position = new Vector3(2.905f, 5.525f, 0);
			game.squards = squards;
			Make("cheeseWhiteQuad", w.transform);
			Make("center_bg", w.transform).SetActive(false);
			game.ptic = Make("ptic", null, typeof(Animator));
			game.jukCutScene = Make("juk cut scene", null, typeof(JukCutSceneStage8));
			JukCutSceneStage8 cutScene = game.jukCutScene.GetComponent<JukCutSceneStage8>();
			cutScene.juk = Make("juk");
			cutScene.girl = girl = Make("girl", null, typeof(Animator));
			cutScene.dog = Make("dog", null, typeof(Animator));
			return w;
		});

		// the board as the pieces stand, each on its slot
		Func<int[]> board = () =>
		{
			int[] pieces = new int[6];
			for (int i = 0; i < 6; i++)
			{
				// Slots are 1.81 apart from (2.905, 5.525), with rows counting downward. A piece
				// at (4.715, 3.715) is row 1, column 1, cell 3.
				Vector3 offset = squards[i].transform.position - new Vector3(2.905f, 5.525f, 0);
				int row = (int)Math.Round(-offset.y / 1.81f), column = (int)Math.Round(offset.x / 1.81f);
				// Each piece must sit within 0.001 of a slot in the 3 by 2 grid, so a slide that
				// leaves a piece between slots fails here.
				Assert.True((offset - new Vector3(column * 1.81f, -row * 1.81f, 0)).magnitude < 0.001f && row >= 0 && row < 3 && column >= 0 && column < 2);
				// Pieces are numbered 1 to 6 by their index in squards, so 123456 means squards in
				// order.
				pieces[row * 2 + column] = i + 1;
			}
			return pieces;
		};
		Action<Vector2, Vector2> slide = (from, by) =>
		{
			Drag(from, from + by);
			Engine.Run(0.5f);
			board();
		};
		// a slide down takes the column's bottom piece round to the top
		slide(new Vector2(2.9f, 3.71f), new Vector2(0, -1.2f));
		foreach (string move in Solve(board()))
		{
			// The row or column number is the last character of the move's name.
			int index = move[move.Length - 1] - '0';
			// A row move drags right 1.2 from the row's left piece, with row 0 at y 5.52 and row 2
			// at y 1.9. A column move drags up 1.2 from the column's bottom piece at x 2.9 or
			// 4.71, the direction Solve's column move turns. "row1" starts at (2.9, 3.71).
			slide(move.StartsWith("row") ? new Vector2(2.9f, 1.9f + (2 - index) * 1.81f) : new Vector2(2.9f + index * 1.81f, 1.9f), move.StartsWith("row") ? new Vector2(1.2f, 0) : new Vector2(0, 1.2f));
		}

		Assert.True(Completed(window));
		// a solved puzzle takes no more slides
		slide(new Vector2(2.9f, 1.9f), new Vector2(0, 1.2f));
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, board());
		Assert.Null(GameObject.Find("FoxCamera"));
		Assert.True(window.transform.ChildWithName("center_bg").gameObject.activeSelf);
		Assert.Equal(GameStatesManager.States.Stage8_FishesCollection, States.currentState);
		// After the window is closed, 4.5 seconds bring on the cut scene, whose girl is shown with
		// her "active" flag set.
		Close(window);
		Engine.Run(4.5f);
		Assert.True(girl.activeSelf);
		Assert.True(girl.GetComponent<Animator>().GetBool("active"));
	}

	/// <summary>
	/// The figures that make up each note's tune, in the order they are clicked. tunes[0] belongs
	/// to note 1.
	/// </summary>
	static readonly string[][] tunes =
	{
		new[] { "drum", "piano" },
		new[] { "contrabass", "accordion", "drum" },
		new[] { "bell", "violin1", "violin2" },
		new[] { "piano", "accordion", "violin1", "bell" },
		new[] { "piano", "violin1", "violin2" },
		new[] { "contrabass", "bell", "drum", "violin2" },
		new[] { "accordion", "contrabass", "piano", "bell", "violin1" },
	};

	[Fact]
	public void TheSevenTunesRepeatedCompleteAndAWrongFigureKeepsTheNote()
	{
		Dictionary<string, GameObject> figures = new Dictionary<string, GameObject>();
		GameObject window = Open(GameStatesManager.States.Stage6_MusicMinigame, "stage6", typeof(SoundManager6), () =>
		{
			GameObject w = Window("music", typeof(MusicGame));
			w.AddComponent<AudioSource>();
			MusicGame game = w.GetComponent<MusicGame>();
			// Every public AudioClip field of MusicGame gets a silent clip at 10000 samples a
			// second. Names ending in "mix" get 5000 samples, half a second, and the rest get
			// 1000, a tenth of a second.
			foreach (FieldInfo field in typeof(MusicGame).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
			{
				field.SetValue(game, AudioClip.Create(field.Name, field.Name.EndsWith("mix") ? 5000 : 1000, 1, 10000, false));
			}
			for (int n = 1; n <= 7; n++)
			{
				Make("nota" + n, w.transform, typeof(SpriteRenderer), typeof(SpriteController));
				Make("nota" + n + " purple", w.transform, typeof(SpriteRenderer), typeof(SpriteController));
				Sprite("nota" + n + " podlozhka", w.transform, n, 1, typeof(SpriteController), typeof(ClickController));
			}
			int x = 1;
			// The seven figures stand at x 1 to 7, y 4, each clickable through its "transparent"
			// child. Each is set into MusicGame's public field of the same name.
			foreach (string name in new[] { "drum", "piano", "bell", "accordion", "contrabass", "violin1", "violin2" })
			{
				GameObject figure = figures[name] = Make(name, w.transform, typeof(AudioSource), typeof(Animator));
				Sprite("transparent", figure.transform, x++, 4, typeof(ClickController));
				typeof(MusicGame).GetField(name).SetValue(game, figure);
			}
			return w;
		});

		// play clicks the note's podlozhka sprite, waits 0.6 seconds, then clicks the figures in
		// the given order.
		Action<int, string[]> play = (note, figureNames) =>
		{
			Click(window.transform.ChildWithName("nota" + note + " podlozhka").gameObject);
			Engine.Run(0.6f);
			foreach (string name in figureNames)
			{
				Click(figures[name].transform.ChildWithName("transparent").gameObject);
			}
			Engine.Run(0.3f);
		};

		// Note 1 is drum then piano, so playing piano first is wrong, and nota1 stays shown.
		play(1, new[] { "piano", "drum" });
		Assert.Equal(1, window.transform.ChildWithName("nota1").GetComponent<SpriteController>().Alpha);
		// Every note, note 1 included, is then played right, and its purple sprite shows once its
		// tune is accepted.
		for (int note = 1; note <= 7; note++)
		{
			play(note, tunes[note - 1]);
			Engine.Run(1);
			Assert.Equal(1, window.transform.ChildWithName("nota" + note + " purple").GetComponent<SpriteController>().Alpha);
		}

		Assert.True(Completed(window));
		Assert.Equal(GameStatesManager.States.Stage6_Kusochek, States.currentState);
	}

	[Fact]
	public void TheThirtyOneDoorSlicesPlacedPlayStageSixsFinalScene()
	{
		GameObject[] slices = new GameObject[31];
		Vector3[] places = new Vector3[31];
		GameObject window = null;
		LoadStage("Stage6", GameStatesManager.States.Stage6_PuzzleMinigame, sceneManager =>
		{
			window = Window("door", typeof(DoorGame));
			DoorGame game = window.GetComponent<DoorGame>();
			for (int i = 0; i < 31; i++)
			{
				// A slice's home is on a 7-column grid, 0.8 apart across and 0.9 up from (2, 2),
				// so slice 9's home is (3.6, 2.9).
				places[i] = new Vector3(2 + (i % 7) * 0.8f, 2 + (i / 7) * 0.9f, 0);
				slices[i] = global::Scene.Sprite("slice " + i, window.transform, places[i].x, places[i].y, 0.05f, 0.05f, 10, typeof(DraggingController));
			}
			game.slices = slices;
			// finalCutScene is the stage's own Scripts object.
			game.finalCutScene = GameObject.Find("Scripts");
			window.SetActive(false);
			sceneManager.game2 = window;
		});
		Scene.ShowMiniGame(window);
		Engine.Frame();

		// Each slice is dragged from wherever the game has put it to the home its index gives.
		for (int i = 0; i < 31; i++)
		{
			Drag(slices[i].transform.position, places[i], 3);
		}

		Assert.True(Completed(window));
		Assert.Equal(GameStatesManager.States.Stage6_FinalCutScene, States.currentState);
		Close(window);
		// After closing, 4.2 seconds bring the load of Stage7 at its first state.
		Engine.Run(4.2f);
		Assert.Equal("Stage7", Application.loadedLevelName);
		Assert.Equal(GameStatesManager.States.Stage7_DropsCollection, States.currentState);
	}

	[Fact]
	public void TheCamomileLockOpensAtItsFourWindowsInOrderAndAMissStartsOver()
	{
		GameObject window = Open(GameStatesManager.States.Stage5_CamomileMinigame, "stage5", typeof(SoundManager5), () =>
		{
			GameObject w = Window("camomile", typeof(Camomile));
			w.AddComponent<AudioSource>();
			foreach (string name in new[] { "rakushka1 open", "rakushka2 open", "rakushka3 open", "rakushka4 open", "rakushka1 svet", "rakushka2 svet", "rakushka3  svet", "rakushka4 svet", "rakushki-kresla-otkrytye", "rakushki-kresla zakrytye" })
			{
				Make(name, w.transform, typeof(SpriteController));
			}
			Sized("fon_romashka", w.transform, 5, 4, 6, 6, typeof(DraggingController));
			Make("romashka", w.transform).transform.position = new Vector3(5, 4, 0);
			return w;
		});
		// alpha finds a sprite by name anywhere in the scene and reads its SpriteController's
		// alpha.
		Func<string, float> alpha = name => GameObject.Find(name).GetComponent<SpriteController>().Alpha;
		// below and right of the flower's centre, a move to the right turns it 72 degrees a unit
		Action<float> turn = degrees => Drag(new Vector2(6, 3), new Vector2(6 + degrees / 72, 3), 20);

		// turn(32.5) drags from x 6 to about 6.45 in 20 steps and lights the first window.
		// Carrying on 60 degrees past it puts the light out again.
		turn(32.5f);
		Assert.Equal(1, alpha("rakushka1 svet"));
		turn(60);
		Assert.Equal(0, alpha("rakushka1 svet"));

		// The turns that follow change direction each time and end with the fourth window lit and
		// the lock open.
		turn(-60);
		turn(125);
		turn(-67);
		turn(231);
		Assert.Equal(1, alpha("rakushka4 svet"));
		Assert.Equal(1, alpha("rakushki-kresla-otkrytye"));
		Assert.True(Completed(window));
		Assert.Equal(GameStatesManager.States.Stage5_PearlsCollection, States.currentState);
	}

	[Fact]
	public void TheSnakeGrownToSeventeenWinsAfterAWallStartsItOver()
	{
		GameObject window = null;
		LoadStage("Stage5", GameStatesManager.States.Stage5_SnakeMinigame, sceneManager =>
		{
			window = Window("snake", typeof(Snake));
			Make("fon snake", window.transform);
			string[] directions = { "left", "right", "up", "down" };
			for (int i = 0; i < 4; i++)
			{
				Sprite("snake " + directions[i], window.transform, 8.5f, 1 + i, typeof(ButtonController));
				Make("snake head " + directions[i], window.transform, typeof(SpriteController));
			}
			Make("sharik", window.transform, typeof(SpriteController));
			window.GetComponent<Snake>().finalCutScene = GameObject.Find("Scripts");
			window.SetActive(false);
			sceneManager.game2 = window;
		});
		Scene.ShowMiniGame(window);
		Func<string, GameObject> find = name => window.transform.ChildWithName(name).gameObject;

		// After half a second heading up, the left head is shown again and the up head hidden,
		// because the snake met a wall and started over.
		Click(find("snake up"));
		Engine.Run(0.5f);
		Assert.Equal(1, find("snake head left").GetComponent<SpriteController>().Alpha);
		Assert.Equal(0, find("snake head up").GetComponent<SpriteController>().Alpha);

		// a round that passes every cell: down the first column, then row by row up the others
		string heading = "";
		Func<bool> steer = () =>
		{
			Transform head = new[] { "left", "right", "up", "down" }.Select(d => find("snake head " + d)).First(h => h.GetComponent<SpriteController>().Alpha == 1).transform;
			// The visible head gives the grid cell on a 14 by 14 grid. Columns count from x
			// 1.721794 and rows count down from y 6.554598, both 0.37 apart.
			int col = (int)Math.Round((head.position.x - 1.721794f) / 0.37f), row = (int)Math.Round((6.554598f - head.position.y) / 0.37f);
			// Row 13, the bottom row, runs right, and so does every second row above it. The other
			// rows run left.
			bool right = (13 - row) % 2 == 0;
			// Column 0 goes down to row 13, and rightward rows turn up at column 13. Leftward rows
			// turn up at column 1, except row 0, which runs on to column 0 and closes the round.
			// At column 5 of row 12 the heading is left.
			string next = col == 0 ? (row < 13 ? "down" : "right")
				: right ? (col == 13 ? "up" : "right")
				: (col == 1 && row > 0 ? "up" : "left");
			// A button is clicked only when the heading changes, so each turn costs one click.
			if (next != heading)
			{
				heading = next;
				Click(find("snake " + next));
			}
			return Completed(window);
		};
		// the wall's loss hid the fourth segment; left on the first pearl's cell, it is no obstacle
		Transform pearl = find("sharik").transform, fourth = find("fon snake").transform.GetChild(2);
		// The fourth segment is moved onto the pearl's cell, and the run goes on until the pearl
		// moves away or the game is won.
		Vector3 firstPearl = fourth.position = pearl.position;
		Assert.True(RunUntil(() => steer() || pearl.position != firstPearl, 100, 0.05f));
		// The segment is shown again once the pearl has moved.
		Assert.Equal(1, fourth.GetComponent<SpriteController>().Alpha);
		// The round covers every cell, so following it grows the snake until the win, within up to
		// 1500 seconds.
		Assert.True(RunUntil(steer, 1500, 0.05f));

		Assert.Equal(GameStatesManager.States.Stage5_FinalCutScene, States.currentState);
		Close(window);
		// 6.2 seconds after closing, Stage6 has loaded at its first state.
		Engine.Run(6.2f);
		Assert.Equal("Stage6", Application.loadedLevelName);
		Assert.Equal(GameStatesManager.States.Stage6_Notes, States.currentState);
	}

	[Fact]
	public void TheChestOpensForTheSixWormsInOrderAndAWrongOrderStartsOver()
	{
		GameObject[] buttons = new GameObject[9];
		GameObject window = Open(GameStatesManager.States.Stage9_ChestMinigame, "stage9", typeof(SoundManager9), () =>
		{
			GameObject w = Window("chest", typeof(ChestMiniGame));
			ChestMiniGame game = w.GetComponent<ChestMiniGame>();
			game.worms = new GameObject[9];
			for (int i = 0; i < 9; i++)
			{
				// Nine buttons sit at y 2 and their worms at y 6 above them, 0.8 apart from x 1.
				// Six slots show the worms picked so far.
				buttons[i] = Sprite("worm button " + i, w.transform, 1 + i * 0.8f, 2, typeof(ClickController));
				game.worms[i] = Sprite("worm " + i, w.transform, 1 + i * 0.8f, 6);
			}
			game.wormButtons = buttons;
			game.selectedWorms = Enumerable.Range(0, 6).Select(i => Make("selected " + i, w.transform, typeof(SpriteRenderer))).ToArray();
			game.yesGameObject = Make("yes", w.transform);
			game.noGameObject = Make("no", w.transform);
			game.openedChest = Make("opened chest", w.transform);
			game.chestClicker = Make("chest clicker", w.transform);
			return w;
		});
		ChestMiniGame chest = window.GetComponent<ChestMiniGame>();

		// The right order is 6, 8, 4, 2, 5, 3, and this one swaps the last two.
		foreach (int i in new[] { 6, 8, 4, 2, 3, 5 })
		{
			Click(buttons[i]);
		}
		// A wrong sixth pick shows "no" and clears the slots, the first slot included.
		Assert.True(chest.noGameObject.activeSelf);
		Assert.Null(chest.selectedWorms[0].GetComponent<SpriteRenderer>().sprite);
		Assert.False(Completed(window));

		foreach (int i in new[] { 6, 8, 4, 2, 5, 3 })
		{
			Click(buttons[i]);
		}
		// The sixth slot shows the sprite of worm 3, the last one clicked.
		Assert.Same(chest.worms[3].GetComponent<SpriteRenderer>().sprite, chest.selectedWorms[5].GetComponent<SpriteRenderer>().sprite);
		Assert.False(chest.noGameObject.activeSelf);
		Assert.True(chest.yesGameObject.activeSelf && chest.openedChest.activeSelf && chest.chestClicker.activeSelf);
		Assert.True(Completed(window));
		Assert.Equal(GameStatesManager.States.Stage9_SparesCollection, States.currentState);
	}

	[Fact]
	public void TheNineteenAirplanePiecesPlacedPlayTheFinishAnimation()
	{
		GameObject window = null;
		GameObject[] dragged = new GameObject[19], inplace = new GameObject[19];
		LoadStage("Stage9", GameStatesManager.States.Stage9_AirplaneMinigame, sceneManager =>
		{
			window = Window("airplane", typeof(Pussle9MiniGame));
			for (int i = 0; i < 19; i++)
			{
				// Part i starts in a row at y 1.5, 0.35 apart from x 1.6. Its placed twin sits on
				// a 5-column grid 1.2 across and 1 up from (2, 3), which puts part 12 at (4.4, 5).
				dragged[i] = global::Scene.Sprite("part " + i, window.transform, 1.6f + i * 0.35f, 1.5f, 0.2f, 0.2f, 10, typeof(DraggingController));
				inplace[i] = global::Scene.Sprite("placed " + i, window.transform, 2 + (i % 5) * 1.2f, 3 + (i / 5) * 1.0f, 0.2f, 0.2f, 200);
			}
			window.GetComponent<Pussle9MiniGame>().draggedParts = dragged;
			window.GetComponent<Pussle9MiniGame>().inplaceParts = inplace;
			window.SetActive(false);
			sceneManager.game2 = window;
		});
		Scene.ShowMiniGame(window);
		Engine.Frame();
		Assert.False(dragged[4].activeSelf);

		for (int i = 0; i < 19; i++)
		{
			// Parts 4 and 12 are never dragged, yet the assertion below expects all nineteen
			// placed.
			if (i != 4 && i != 12)
			{
				Drag(dragged[i].transform.position, inplace[i].transform.position, 3);
			}
		}

		Assert.True(inplace.All(part => part.activeSelf) && dragged.All(part => !part.activeSelf));
		Assert.True(Completed(window));
		Assert.Equal(GameStatesManager.States.Stage9_CloseCutScene, States.currentState);
		Close(window);
		Engine.Run(5);
		// After closing, five seconds show FinishAnimation's screen10 on the Scripts object, and
		// the hints end switched off.
		Assert.True(GameObject.Find("Scripts").GetComponent<FinishAnimation>().screen10.activeSelf);
		Assert.Equal(GameStatesManager.States.Stage9_FinalCutScene, States.currentState);
		Assert.False(Scene.GetUseHints());
	}
}
