/*
 * Builds in code the objects of stage 8's match-3 scene, each as a GameObject with the components
 * it needs. Make is the base step: it names an object, parents it, places it in world space and
 * adds components. Sprite adds a blank picture and a click box on top of that. Match3 first calls
 * Stage for the managers and HUD every stage shares, then builds the final cut scene and the
 * hidden window, and registers the window with the SceneManager. A later ShowMiniGame opens the
 * window.
 */
using System;
using UnityEngine;

/// <summary>
/// Builds in code the objects that a scene would hold (engine scenes are not written here).
/// </summary>
public static class Scene
{
	public static GameObject Make(string name, Transform parent, float x, float y, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		// This is a world position set after parenting, so the parent's offset does not shift it;
		// z is always 0.
		go.transform.position = new Vector3(x, y, 0);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	/// <summary>
	/// A blank sprite of w x h world units with its pivot at the centre, and a box to click.
	/// </summary>
	public static GameObject Sprite(string name, Transform parent, float x, float y, float w, float h, int order, params Type[] components)
	{
		GameObject go = Make(name, parent, x, y);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		// At 100 pixels per unit the texture is w*100 by h*100 pixels, so the sprite spans w by h
		// world units. For w = 0.6 that is 60 pixels, with the pivot at (30, 30), the centre.
		spriteRenderer.sprite = UnityEngine.Sprite.Create(new Texture2D((int)(w * 100), (int)(h * 100)), new Rect(0, 0, w * 100, h * 100), new Vector2(w * 50, h * 50), 100);
		spriteRenderer.sortingOrder = order;
		// The collider matches the sprite's world size, so a press anywhere on the visible picture
		// hits it.
		go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	/// <summary>
	/// The objects that every stage scene holds: the bundles, the pointer, the sounds, the HUD and
	/// the scene controller.
	/// </summary>
	public static SceneManager Stage(string stageName, Type soundManager)
	{
		// Only the AssetManager is reused when one already exists; every other object here is made
		// again on each call.
		if (AssetManager.Instance == null)
		{
			Make("AssetManager", null, 0, 0, typeof(AssetManager));
		}
		Make("SpritesManager", null, 0, 0, typeof(SpritesManager)).GetComponent<SpritesManager>().stageName = stageName;
		Make("EventManager", null, 0, 0, typeof(EventManager));
		Make("Sounds", null, 0, 0, soundManager);

		GameObject hud = Make("HUD", null, 0, 0, typeof(HUD));
		HUD script = hud.GetComponent<HUD>();
		script.quad1 = Make("quad1", hud.transform, 0, 0);
		script.quad2 = Make("quad2", hud.transform, 0, 0);
		script.quad3 = Make("quad3", hud.transform, 0, 0);
		script.quad4 = Make("quad4", hud.transform, 0, 0);
		script.elements = Make("elements", hud.transform, 0, 0);
		script.elements.SetActive(false);
		script.hintUpLeft = Sprite("hint up left", hud.transform, 0, 0, 1, 1, 0, typeof(SpriteController), typeof(Animator));
		script.hintUpRight = Sprite("hint up right", hud.transform, 0, 0, 1, 1, 0, typeof(SpriteController), typeof(Animator));
		script.hintDownLeft = Sprite("hint down left", hud.transform, 0, 0, 1, 1, 0, typeof(SpriteController), typeof(Animator));
		script.hintDownRight = Sprite("hint down right", hud.transform, 0, 0, 1, 1, 0, typeof(SpriteController), typeof(Animator));
		// The hint button, the progress object and its two sprites share the point (9.74, 0.5).
		// Sorting order 100 draws the button above the order-0 sprites.
		GameObject hintButton = Sprite("hint button", hud.transform, 9.74f, 0.5f, 0.6f, 0.6f, 100, typeof(ButtonController));
		Sprite("pause button", hud.transform, 9.74f, 7.2f, 0.6f, 0.6f, 100, typeof(ButtonController));
		GameObject hintProgress = Make("hint progress", hud.transform, 9.74f, 0.5f, typeof(HintButtonManager));
		HintButtonManager hintButtonManager = hintProgress.GetComponent<HintButtonManager>();
		hintButtonManager.blueSprite = Sprite("blue", hintProgress.transform, 9.74f, 0.5f, 0.6f, 0.6f, 0);
		hintButtonManager.graySprite = Sprite("gray", hintProgress.transform, 9.74f, 0.5f, 0.6f, 0.6f, 0);
		hintButtonManager.hintButton = hintButton;
		script.hintProgress = hintProgress;

		// The hud must be wired before ShowMiniGame, which calls hud.HideHint and
		// hud.HideInterfaceItems.
		SceneManager sceneManager = Make("SceneManager", null, 0, 0, typeof(SceneManager)).GetComponent<SceneManager>();
		sceneManager.hud = script;
		return sceneManager;
	}

	/// <summary>
	/// A mini-game window's close button, with its "close button" and "complete button".
	/// </summary>
	public static GameObject CloseButton(GameObject window)
	{
		GameObject closeButton = Make("close", window.transform, 0, 0, typeof(MinigameCloseButton));
		closeButton.GetComponent<MinigameCloseButton>().miniGame = window;
		// Order 500 draws both buttons above the HUD's 100 and the window's 0.
		Sprite("close button", closeButton.transform, 9.5f, 7.2f, 0.5f, 0.5f, 500, typeof(ButtonController));
		Sprite("complete button", closeButton.transform, 8.5f, 7.2f, 0.5f, 0.5f, 500, typeof(ButtonController));
		window.GetComponent<MiniGame>().closeButton = closeButton;
		return closeButton;
	}

	/// <summary>
	/// Stage 8's match-3 window, hidden until it is shown, in its scene.
	/// </summary>
	public static GameObject Match3()
	{
		SceneManager sceneManager = Stage("stage8", typeof(SoundManager8));

		GameObject finalCutScene = Make("final cut scene", null, 0, 0, typeof(FinalCutSceneStage8));
		FinalCutSceneStage8 cutScene = finalCutScene.GetComponent<FinalCutSceneStage8>();
		cutScene.girl = Make("girl", finalCutScene.transform, 0, 0);
		cutScene.dog = Make("dog", finalCutScene.transform, 0, 0);
		cutScene.girlWithSkaf = Make("girl with skaf", finalCutScene.transform, 0, 0);
		cutScene.dogWithSkaf = Make("dog with skaf", finalCutScene.transform, 0, 0);
		cutScene.girlWalkingWithSkaf = Make("girl walking with skaf", finalCutScene.transform, 0, 0);

		GameObject window = Make("match3", null, 0, 0, typeof(Game), typeof(GameRenderer), typeof(Match3Minigame));
		Game game = window.GetComponent<Game>();
		// Ten cells of 0.6 make 6 units, the touch quad's size. 5.1 = 2.4 + 4.5 * 0.6 and 3.3 =
		// 0.6 + 4.5 * 0.6 centre the quad on the grid when BasePoint is taken as the first cell's
		// centre.
		game.RowCount = 10;
		game.ColCount = 10;
		game.BasePoint = new Vector2(2.4f, 0.6f);
		game.CellSize = 0.6f;
		game.TouchQuad = Sprite("touch quad", window.transform, 5.1f, 3.3f, 6, 6, 0, typeof(DraggingController), typeof(GestureRecigniser));
		game.bubble1Animation = Make("bubble1", window.transform, 4.8f, 0.6f, typeof(Animator));
		game.bubble2Animation = Make("bubble2", window.transform, 6.6f, 0.6f, typeof(Animator));
		game.bubble1Animation.SetActive(false);
		game.bubble2Animation.SetActive(false);
		window.GetComponent<Match3Minigame>().finalCutScene = finalCutScene;
		CloseButton(window);
		// The window stays inactive until SceneManager.ShowMiniGame activates it, runs Setup the
		// first time and Init every time.
		window.SetActive(false);

		sceneManager.game2 = window;
		return window;
	}
}
