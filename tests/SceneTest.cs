using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with a new save folder, and builds the objects that its
/// scene would hold; the stages are built as the engine loads them, by name.
/// </summary>
public abstract class SceneTest
{
	protected SceneTest()
	{
		Engine.Reset();
		Engine.BuildLevel = BuildStage;
		AssetManager.Instance = null;
		Persistent.SaveActive = true;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
		UnityEngine.Random.InitState(1);
	}

	protected static GameStatesManager States { get { return Singleton<GameStatesManager>.Instance; } }
	protected static SceneManager Scene { get { return Singleton<SceneManager>.Instance; } }
	protected static HUD Hud { get { return Singleton<HUD>.Instance; } }

	/// <summary>Loads the stage in that state, and runs until its HUD items have faded in.</summary>
	protected static void LoadStage(string name, GameStatesManager.States state, Action<SceneManager> extra = null)
	{
		States.currentState = state;
		Engine.BuildLevel = level => { BuildStage(level); if (extra != null) extra(Scene); };
		Application.LoadLevel(name);
		Engine.Run(1.2f);
		Engine.BuildLevel = BuildStage;
	}

	protected static void Click(float x, float y)
	{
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
		for (float t = 0; t < seconds && !done(); t += deltaTime)
		{
			Engine.Frame(deltaTime);
		}
		return done();
	}

	protected static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		return global::Scene.Make(name, parent, 0, 0, components);
	}

	protected static GameObject Sprite(string name, Transform parent, float x, float y, params Type[] components)
	{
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
		switch (name)
		{
		case "Stage5":
		{
			SceneManager sceneManager = global::Scene.Stage("stage5", typeof(SoundManager5));
			GameObject scripts = Make("Scripts", null, typeof(FinalCutScene5), typeof(Stage5ButtonHandlers));
			FinalCutScene5 cutScene = scripts.GetComponent<FinalCutScene5>();
			cutScene.snakeShort = Make("snake short");
			cutScene.snakeLong = Make("snake long");
			cutScene.standingGirl = Make("standing girl");
			Sprite("11_gazeta", null, 1, 1, typeof(ClickController));
			Sprite("resepshen-rakushka", null, 2, 1, typeof(ClickController));
			sceneManager.cache1 = Make("cache1");
			sceneManager.cache2 = Make("cache2");
			break;
		}
		case "Stage6":
		{
			SceneManager sceneManager = global::Scene.Stage("stage6", typeof(SoundManager6));
			GameObject scripts = Make("Scripts", null, typeof(FinalCutScene6), typeof(StageButtonHandlers6));
			FinalCutScene6 cutScene = scripts.GetComponent<FinalCutScene6>();
			cutScene.openedWindow = Make("opened window");
			cutScene.GirlStanding = Make("girl standing");
			cutScene.dogStanding = Make("dog standing");
			cutScene.girlWalking = Make("girl walking");
			cutScene.dogWalking = Make("dog walking");
			GameObject stage = Make("_Stage");
			foreach (string manikin in new[] { "manikin with bell", "manikin with contrabass", "manikin with drum", "manikin with piano", "manikin with violin", "manikin with violin 2", "sobachka" })
			{
				Make(manikin, stage.transform, typeof(Animator));
			}
			Sprite("okno-otkrytoe", null, 1, 1, typeof(ButtonController));
			sceneManager.cache1 = Make("cache1");
			break;
		}
		case "Stage7":
		{
			SceneManager sceneManager = global::Scene.Stage("stage7", typeof(SoundManager7));
			GameObject scripts = Make("Scripts", null, typeof(FinalCutScene7), typeof(Stage7ButtonHandlers));
			FinalCutScene7 cutScene = scripts.GetComponent<FinalCutScene7>();
			cutScene.jukGoOut = Make("juk go out");
			cutScene.dog = Make("dog");
			cutScene.girl = Make("girl");
			Sprite("grib_domik", null, 1, 1, typeof(ClickController));
			Sprite("ulitka_dom", null, 2, 1, typeof(ClickController));
			sceneManager.cache1 = Make("cache1");
			sceneManager.cache2 = Make("cache2");
			break;
		}
		case "Stage8":
		{
			SceneManager sceneManager = global::Scene.Stage("stage8", typeof(SoundManager8));
			GameObject scripts = Make("Scripts", null, typeof(FinalCutSceneStage8), typeof(Stage8ButtonHandlers));
			FinalCutSceneStage8 cutScene = scripts.GetComponent<FinalCutSceneStage8>();
			cutScene.girl = Make("girl");
			cutScene.dog = Make("dog");
			cutScene.girlWithSkaf = Make("girl with skaf");
			cutScene.dogWithSkaf = Make("dog with skaf");
			cutScene.girlWalkingWithSkaf = Make("girl walking with skaf");
			Sprite("grusha", null, 1, 1, typeof(ClickController));
			Sprite("lodka_pered", null, 2, 1, typeof(ClickController));
			sceneManager.cache1 = Make("cache1");
			sceneManager.cache2 = Make("cache2");
			break;
		}
		case "Stage9":
		{
			SceneManager sceneManager = global::Scene.Stage("stage9", typeof(SoundManager9));
			GameObject scripts = Make("Scripts", null, typeof(FinishAnimation), typeof(Stage9ButtonHandlers));
			FinishAnimation finish = scripts.GetComponent<FinishAnimation>();
			finish.kucha = Make("kucha");
			finish.airship = Make("airship");
			finish.screen10 = Make("screen10");
			finish.fade = Sprite("fade", null, 5, 4, typeof(SpriteController));
			finish.fade.SetActive(false);
			finish.girl = Make("girl");
			finish.boy = Make("boy");
			finish.dog = Make("dog");
			Sprite("chest clicker", null, 1, 1, typeof(ClickController));
			Sprite("rusalka_entry", null, 2, 1, typeof(ClickController));
			sceneManager.cache1 = Make("cache1");
			sceneManager.cache2 = Make("cache2");
			break;
		}
		}
		foreach (string cache in new[] { "cache1", "cache2" })
		{
			GameObject window = GameObject.Find(cache);
			if (window != null)
			{
				window.SetActive(false);
			}
		}
	}
}
