/*
 * Runs the stages as whole scenes built by SceneTest, checking what the HUD, windows, hints and
 * state changes do after clicks and elapsed time. Each test loads a stage in a chosen game state,
 * often adding its own objects through LoadStage's setup callback, then asserts on objects found
 * by name. Replay states, taken from a later stage, are checked to turn saving off and show both
 * mini games.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The stages as their handlers join them: HUD items, windows, hints, collecting, and the way
/// from one stage to the next.
/// </summary>
public class StageTests : SceneTest
{
	static GameObject Item(string name)
	{
		// Looks the object up by name across the scene; the tests read a null result as the item
		// being gone.
		return GameObject.Find(name);
	}

	static GameObject CacheWindow(string name, GameObject background)
	{
		GameObject window = Window(name, typeof(CashInMashroom));
		// The background becomes a child of the window, so the test can reach it through the
		// window's transform.
		background.transform.parent = window.transform;
		window.GetComponent<CashInMashroom>().BackgroundWithoutWater = background;
		// The window starts hidden, as a closed window would be.
		window.SetActive(false);
		return window;
	}

	[Fact]
	public void WindowsOpenFromTheirHudItemOrCacheObjectAndCloseByTheirButtons()
	{
		GameObject game1 = null, cache1 = null;
		LoadStage("Stage7", GameStatesManager.States.Stage7_BugsVsSnailsMinigame, sceneManager =>
		{
			// The windows also go into the locals, so the asserts below can reach what the
			// callback made.
			sceneManager.game1 = game1 = CacheWindow("game1", Make("game1 background"));
			sceneManager.cache1 = cache1 = CacheWindow("cache1 window", Make("without water"));
		});
		GameObject item = Item("okoshko_bugs_vs_snails");

		// Clicking the item's image opens its game window and hides the item; the close button
		// reverses both.
		Click(item.transform.ChildWithName("image").gameObject);
		Assert.True(game1.activeSelf);
		Assert.False(item.activeSelf);
		Click(game1.transform.ChildWithName("close button").gameObject);
		Assert.False(game1.activeSelf);
		Assert.True(item.activeSelf);

		// "grib_domik" is one of the Stage7 cache openers that BuildStage places, and clicking it
		// opens cache1.
		Click(Item("grib_domik"));
		Assert.True(cache1.activeSelf);
		// the mushroom cache has water once the web water is fetched
		Assert.False(cache1.transform.ChildWithName("without water").gameObject.activeSelf);
		Click(cache1.transform.ChildWithName("close button").gameObject);
		// Setting the state directly, without GoToNextGameState, is enough for the next click to
		// show the background without water.
		States.currentState = GameStatesManager.States.Stage7_DropsCollection;
		Click(Item("grib_domik"));
		Assert.True(cache1.transform.ChildWithName("without water").gameObject.activeSelf);
	}

	[Fact]
	public void AStateChangeFadesTheOldItemsOutAndTheNewOnesInWithTheirCounters()
	{
		LoadStage("Stage7", GameStatesManager.States.Stage7_WebWaterMinigame);
		GameObject old = Item("okoshko_web_water");
		Assert.Equal(1, old.GetComponent<SpriteController>().Alpha);

		States.GoToNextGameState();
		// A quarter second into the change the old item is partway faded; after another second it
		// is gone and the new items show.
		Engine.Run(0.25f);
		Assert.InRange(old.GetComponent<SpriteController>().Alpha, 0.3f, 0.7f);
		Engine.Run(1);
		Assert.Null(Item("okoshko_web_water"));
		GameObject bugs = Item("okoshko_bugs"), snails = Item("okoshko_snails");
		Assert.Equal(1, bugs.GetComponent<SpriteController>().Alpha);
		// The snails counter starts at "12", and the snails item sits 0.71 below the bugs item,
		// compared to 3 decimal places.
		Assert.Equal("12", snails.transform.ChildWithName("counter").GetComponent<TextMesh>().text);
		Assert.Equal(bugs.transform.position.y - 0.71f, snails.transform.position.y, 3);

		// a grouped state is complete only when every counter of the group is 0
		bugs.GetComponent<InterfaceItemController>().Counter = 0;
		Assert.False(Hud.IsStateComplete(HUD.InterfaceItems.Stage7_Bugs));
		snails.GetComponent<InterfaceItemController>().Counter = 0;
		Assert.True(Hud.IsStateComplete(HUD.InterfaceItems.Stage7_Bugs));
	}

	[Fact]
	public void PauseGoesBackToTheMainMenuWithSavingOnAgain()
	{
		// A Stage9 state loaded in Stage8 is a replay, which turns saving off.
		LoadStage("Stage8", GameStatesManager.States.Stage9_WormsCollection);
		Assert.False(Persistent.SaveActive);
		Click(Item("pause button"));
		// One more frame lets the main menu finish loading.
		Engine.Frame();
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.True(Persistent.SaveActive);
		Assert.Null(Item("HUD"));
	}

	static GameObject Petal(int i)
	{
		// Petals are laid in a row at y = 5: petal 0 at x = 1, petal 11 at x = 6.5.
		GameObject petal = Sprite("petal " + i, null, 1 + i * 0.5f, 5, typeof(CollectedItemWithPivot));
		petal.GetComponent<CollectedItemWithPivot>().interfaceItemType = HUD.InterfaceItems.Stage5_Petals;
		return petal;
	}

	[Fact]
	public void AfterTheFillTheHintButtonShowsTheShadowOnTheItemToCollect()
	{
		LoadStage("Stage5", GameStatesManager.States.Stage5_PetalsCollection, sceneManager => Petal(1));
		GameObject hintButton = Hud.transform.ChildWithName("hint button").gameObject, petal = Item("petal 1");
		Assert.False(hintButton.activeSelf);
		// The hint button stays hidden until the fill completes, between 24 and 25.5 seconds in;
		// while it shows, the progress object is gone.
		Engine.Run(24);
		Assert.False(hintButton.activeSelf);
		Engine.Run(1.5f);
		Assert.True(hintButton.activeSelf);
		Assert.Null(Item("hint progress"));

		Click(hintButton);
		// Waiting 0.6 seconds lets the shadow finish showing over the petal.
		Engine.Run(0.6f);
		GameObject shadow = Item("hint up left");
		Assert.Equal(petal.transform.position, shadow.transform.position);
		Assert.Equal(1, shadow.GetComponent<SpriteController>().Alpha);
		Assert.True(shadow.GetComponent<Animator>().GetBool("active"));

		// taking the item takes the hint away, and the fill starts again
		Click(petal);
		Engine.Run(1.1f);
		Assert.Equal(0, shadow.GetComponent<SpriteController>().Alpha);
		Assert.NotNull(Item("hint progress"));
		Assert.False(hintButton.activeSelf);
	}

	[Fact]
	public void AStateWithNothingToHintKeepsTheHintButtonHidden()
	{
		LoadStage("Stage5", GameStatesManager.States.Stage5_CamomileMinigame, sceneManager => Petal(1));
		// Runs past the fill time; the petal is typed for petal collection, so in the camomile
		// state nothing is hinted.
		Engine.Run(26);
		Assert.False(Hud.transform.ChildWithName("hint button").gameObject.activeSelf);
		Assert.Null(Scene.GetHintedItem());
	}

	[Fact]
	public void APetalCacheIsHintedByTheObjectThatOpensIt()
	{
		LoadStage("Stage5", GameStatesManager.States.Stage5_PetalsCollection, sceneManager =>
		{
			// The petal sits inside the hidden cache1, so the hint falls on "11_gazeta", the
			// object that opens it.
			Petal(1).transform.parent = sceneManager.cache1.transform;
		});
		Assert.Same(Item("11_gazeta"), Scene.GetHintedItem());
	}

	[Fact]
	public void PetalsClickedOneByOneTakeTheCounterToZeroAndTheGameOn()
	{
		GameObject chel12 = null;
		LoadStage("Stage5", GameStatesManager.States.Stage5_PetalsCollection, sceneManager =>
		{
			for (int i = 0; i < 12; i++)
			{
				Petal(i);
			}
			// chel_12 is placed under "receptionist", and the pearl gets a reference to it so
			// collecting can set its flag.
			chel12 = Make("chel_12", Make("receptionist").transform, typeof(Animator), typeof(Chel12));
			GameObject pearl = Sprite("pearl", null, 3, 3, typeof(Pearl15));
			pearl.GetComponent<Pearl15>().interfaceItemType = HUD.InterfaceItems.Stage5_Pearls;
			pearl.GetComponent<Pearl15>().chel12 = chel12;
		});
		InterfaceItemController counter = Item("okoshko_lepestok").GetComponent<InterfaceItemController>();
		Assert.Equal(12, counter.Counter);

		// a pearl is not collected while the HUD shows petals
		Click(Item("pearl"));
		Assert.NotNull(Item("pearl"));
		// Each click removes one petal and lowers the counter by one: after petal 0 it reads 11,
		// after the last it reads 0, and that zero moves the game on to the camomile mini game.
		for (int i = 0; i < 12; i++)
		{
			Click(Item("petal " + i));
			Assert.Null(Item("petal " + i));
			Assert.Equal(11 - i, counter.Counter);
		}
		Assert.Equal(GameStatesManager.States.Stage5_CamomileMinigame, States.currentState);

		// After the fade, one more state change lets the next click collect the pearl.
		Engine.Run(1.2f);
		States.GoToNextGameState();
		Engine.Run(1.2f);
		Click(Item("pearl"));
		Assert.Null(Item("pearl"));
		Assert.Equal(16, Item("okoshko_gemchuzhina").GetComponent<InterfaceItemController>().Counter);
		Assert.Equal("YES", Persistent.Get("pearlCollected"));
		Assert.True(chel12.GetComponent<Chel12>().pearlCollected);
	}

	[Theory]
	[InlineData("Stage5", GameStatesManager.States.Stage5_PetalsCollection, "okoshko_lepestok", GameStatesManager.States.Stage6_Notes, "okoshko_camomile", "okoshko_zmeika", "standingGirl")]
	[InlineData("Stage6", GameStatesManager.States.Stage6_Notes, "okoshko_notes", GameStatesManager.States.Stage7_DropsCollection, "okoshko_music", "okoshko_puzzle", "GirlStanding")]
	[InlineData("Stage7", GameStatesManager.States.Stage7_DropsCollection, "okoshko_drops", GameStatesManager.States.Stage8_CheeseCollection, "okoshko_web_water", "okoshko_bugs_vs_snails", "girl")]
	[InlineData("Stage8", GameStatesManager.States.Stage8_CheeseCollection, "okoshko_syr", GameStatesManager.States.Stage9_WormsCollection, "okoshko_lisa", "okoshko_tri", "girl")]
	[InlineData("Stage9", GameStatesManager.States.Stage9_WormsCollection, "okoshko_chervyaki", GameStatesManager.States.Stage9_FinalCutScene, "okoshko_sunduk", "okoshko_apparat", "girl")]
	public void AStageStartsWithItsStatesItemsInPlayAndWithBothMiniGamesInAReplay(string stage, GameStatesManager.States first, string item, GameStatesManager.States replay, string game1, string game2, string character)
	{
		// The first state of a stage is normal play: saving on, and the collecting item and the
		// character shown.
		LoadStage(stage, first);
		Assert.True(Persistent.SaveActive);
		Assert.NotNull(Item(item));
		Assert.NotNull(Item(character));

		// Each replay state belongs to the next stage, so loading this stage with it is a replay:
		// saving off, no collecting item or character, and both mini game items shown.
		LoadStage(stage, replay);
		Assert.False(Persistent.SaveActive);
		Assert.Null(Item(item));
		Assert.NotNull(Item(game1));
		Assert.NotNull(Item(game2));
		Assert.Null(Item(character));
	}

	[Theory]
	[InlineData("Stage7", GameStatesManager.States.Stage7_FinalCutScene, "Stage8", GameStatesManager.States.Stage8_CheeseCollection, "okoshko_syr")]
	public void AFinalCutSceneLoadsTheNextStageWithItsBundles(string stage, GameStatesManager.States state, string next, GameStatesManager.States nextState, string item)
	{
		LoadStage(stage, state);
		// Six seconds lets the cut scene load the next stage; LoadStage has already restored the
		// plain builder, so that stage is built by BuildStage alone.
		Engine.Run(6);
		Assert.Equal(next, Application.loadedLevelName);
		Assert.Equal(nextState, States.currentState);
		Engine.Run(1.2f);
		// A sprite on the item's image shows the next stage's bundles were loaded; the state is
		// also saved as its number, as a string, under "GameState".
		Assert.NotNull(Item(item).transform.ChildWithName("image").GetComponent<SpriteRenderer>().sprite);
		Assert.Equal(((int)nextState).ToString(), Persistent.Get("GameState"));
	}

	[Fact]
	public void TheBigBirdsClickMovesStageEightOnToItsFinalScene()
	{
		GameObject bird = null;
		LoadStage("Stage8", GameStatesManager.States.Stage8_BigBird, sceneManager =>
		{
			bird = Make("big bird", null, typeof(Animator), typeof(BigBird));
			// "Scripts" is the object BuildStage made, holding the Stage8 cut scene and handlers.
			bird.GetComponent<BigBird>().finalCutScene = GameObject.Find("Scripts");
			// The bird's body is a clickable child sprite; clicking it starts the "big bird" state
			// on animator layer 1.
			Sprite("ptic_telo", bird.transform, 5, 5, typeof(ClickController));
		});
		Click(Item("ptic_telo"));
		Assert.True(bird.GetComponent<Animator>().GetCurrentAnimatorStateInfo(1).IsName("big bird"));
		Assert.Equal(GameStatesManager.States.Stage8_FinalCutScene, States.currentState);
		// The cut scene then loads Stage9 within 6.1 seconds.
		Engine.Run(6.1f);
		Assert.Equal("Stage9", Application.loadedLevelName);
	}
}
