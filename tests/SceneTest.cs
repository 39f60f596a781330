/*
 * Gives each xUnit test a fresh engine, then drives it by simulated pointer input and timed
 * frames. The constructor resets the shared engine state and installs BuildStage as the level
 * builder, so each load of a stage name creates that stage's objects. LoadStage swaps in a builder
 * that also runs the test's own setup, then restores the plain one, so later loads such as a cut
 * scene moving on build only the stage. Errors written during the test are collected and checked
 * when xUnit disposes the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with a new save folder, and builds the objects that its
/// scene would hold; the stages are built as the engine loads them, by name. A test fails if its
/// frames logged a script exception.
/// </summary>
public abstract class SceneTest : IDisposable
{
	/// <summary>
	/// Receives everything written to the error stream while the test runs; Dispose searches it.
	/// </summary>
	readonly StringWriter log = new StringWriter();

	protected SceneTest()
	{
		// The redirect comes before the reset, so errors logged during setup also fail the test.
		Console.SetError(log);
		Engine.Reset();
		Engine.BuildLevel = BuildStage;
		AssetManager.Instance = null;
		Persistent.SaveActive = true;
		// A new GUID folder per test keeps saved values from one test out of the next.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
		// A fixed seed makes random choices repeat from run to run.
		UnityEngine.Random.InitState(1);
	}

	public void Dispose()
	{
		// The leading newline lets the match also be found when the exception is the log's first
		// line.
		Assert.DoesNotContain("\nException: ", "\n" + log);
	}

	protected static GameStatesManager States { get { return Singleton<GameStatesManager>.Instance; } }
	protected static SceneManager Scene { get { return Singleton<SceneManager>.Instance; } }
	protected static HUD Hud { get { return Singleton<HUD>.Instance; } }

	/// <summary>Loads the stage in that state, and runs until its HUD items have faded in.</summary>
	protected static void LoadStage(string name, GameStatesManager.States state, Action<SceneManager> extra = null)
	{
		States.currentState = state;
		// The extra setup runs after BuildStage, so stage fields such as cache1 are already filled
		// when it reads or sets them.
		Engine.BuildLevel = level => { BuildStage(level); if (extra != null) extra(Scene); };
		Application.LoadLevel(name);
		Engine.Run(1.2f);
		// Restoring here keeps later loads from running the extra setup again.
		Engine.BuildLevel = BuildStage;
	}

	protected static void Click(float x, float y)
	{
		// Coordinates are scaled by 100 before reaching the engine, and press and release each get
		// their own frame.
		Engine.Press(x * 100, y * 100);
		Engine.Frame();
		Engine.Release(x * 100, y * 100);
		Engine.Frame();
	}

	protected static void Click(GameObject go)
	{
		Click(go.transform.position.x, go.transform.position.y);
	}

	protected static void Drag(Vector2 from, Vector2 to, int steps = 10)
	{
		Engine.Press(from.x * 100, from.y * 100);
		Engine.Frame();
		// Steps start at 1, so the last move lands on the target: from (0,0) to (1,0) in 10 steps
		// moves to 0.1, 0.2 and so on up to 1.0. A steps value of 0 skips the moves.
		for (int i = 1; i <= steps; i++)
		{
			Vector2 p = from + (to - from) * ((float)i / steps);
			Engine.Move(p.x * 100, p.y * 100);
			Engine.Frame();
		}
		Engine.Release(to.x * 100, to.y * 100);
		Engine.Frame();
	}

	protected static bool RunUntil(Func<bool> done, float seconds, float deltaTime = 1 / 60f)
	{
		// The condition is checked before each frame, so one already true runs no frame; time is a
		// float sum, so one second at 1/60 runs about 60 frames.
		for (float t = 0; t < seconds && !done(); t += deltaTime)
		{
			Engine.Frame(deltaTime);
		}
		// Returns whether the condition held when time ran out, so callers can assert on it.
		return done();
	}

	protected static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		return global::Scene.Make(name, parent, 0, 0, components);
	}

	protected static GameObject Sprite(string name, Transform parent, float x, float y, params Type[] components)
	{
		// Every sprite gets the same 0.4 by 0.4 size and the value 10.
		return global::Scene.Sprite(name, parent, x, y, 0.4f, 0.4f, 10, components);
	}

	protected static float Alpha(GameObject go)
	{
		return go.GetComponent<SpriteRenderer>().color.a;
	}

	protected static GameObject Window(string name, Type miniGame)
	{
		GameObject window = Make(name, null, miniGame);
		global::Scene.CloseButton(window);
		return window;
	}

	protected static void Close(GameObject window)
	{
		Click(window.transform.ChildWithName("complete button").gameObject);
	}

	/// <summary>The stages' scenes: the objects that each stage handler and its cut scene name.</summary>
	protected static void BuildStage(string name)
	{
		// Any other level, such as the main menu, is built with nothing added.
		if (!name.StartsWith("Stage"))
		{
			return;
		}
		// The digit after "Stage" picks the row in the five arrays below: "Stage5" gives 0 and
		// "Stage9" gives 4. A digit outside 5 to 9 makes the indexing throw.
		int stage = name[5] - '5';
		Type[] sounds = { typeof(SoundManager5), typeof(SoundManager6), typeof(SoundManager7), typeof(SoundManager8), typeof(SoundManager9) };
		Type[] handlers = { typeof(Stage5ButtonHandlers), typeof(StageButtonHandlers6), typeof(Stage7ButtonHandlers), typeof(Stage8ButtonHandlers), typeof(Stage9ButtonHandlers) };
		Type[] cutScenes = { typeof(FinalCutScene5), typeof(FinalCutScene6), typeof(FinalCutScene7), typeof(FinalCutSceneStage8), typeof(FinishAnimation) };
		string[][] cacheOpeners = { new[] { "11_gazeta", "resepshen-rakushka" }, new[] { "okno-otkrytoe" }, new[] { "grib_domik", "ulitka_dom" }, new[] { "grusha", "lodka_pered" }, new[] { "chest clicker", "rusalka_entry" } };

		SceneManager sceneManager = global::Scene.Stage(name.ToLower(), sounds[stage]);
		Component cutScene = Make("Scripts", null, cutScenes[stage], handlers[stage]).GetComponent(cutScenes[stage]);
		// Each public GameObject field of the cut scene gets its own object, named after the
		// field, with a SpriteController.
		foreach (FieldInfo field in cutScenes[stage].GetFields().Where(f => f.FieldType == typeof(GameObject)))
		{
			field.SetValue(cutScene, Make(field.Name, null, typeof(SpriteController)));
		}
		for (int i = 0; i < cacheOpeners[stage].Length; i++)
		{
			// Openers sit in a row at y = 1 from x = 1; stage six (index 1) uses ButtonController
			// instead of ClickController.
			Sprite(cacheOpeners[stage][i], null, 1 + i, 1, stage == 1 ? typeof(ButtonController) : typeof(ClickController));
			GameObject cache = Make("cache" + (i + 1));
			cache.SetActive(false);
			// The cache starts hidden and goes into the SceneManager's public field of the same
			// name, so a stage with two openers needs both cache1 and cache2.
			typeof(SceneManager).GetField("cache" + (i + 1)).SetValue(sceneManager, cache);
		}
		if (stage == 1)
		{
			// Only stage six gets the "_Stage" group of objects with Animators.
			GameObject manikins = Make("_Stage");
			foreach (string manikin in new[] { "manikin with bell", "manikin with contrabass", "manikin with drum", "manikin with piano", "manikin with violin", "manikin with violin 2", "sobachka" })
			{
				Make(manikin, manikins.transform, typeof(Animator));
			}
		}
	}
}
