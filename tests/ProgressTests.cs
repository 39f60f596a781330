/*
 * Checks States, which holds the game's current state and its step to the next one, against
 * Persistent, the key-value save kept under Application.persistentDataPath. It also checks the
 * scene objects that record their steps in that save as "YES" values. A fresh game starts at
 * Stage1_Berries, and an unset key reads back as string.Empty. The bird and worm tests build their
 * objects through a reusable lambda or LoadWorm. A second LoadStage with the same build then shows
 * what a scene restores from the save.
 */
using System.Collections.Generic;
using DorveLix;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's progress and the scene objects whose steps are saved with it.
/// </summary>
public class ProgressTests : SceneTest
{
	[Fact]
	public void TheStateReachedIsReadBackWhenTheGameStartsAgainFromTheSameSave()
	{
		Assert.Equal(GameStatesManager.States.Stage1_Berries, States.currentState);
		Assert.Equal(string.Empty, Persistent.Get("never set"));
		States.currentState = GameStatesManager.States.Stage8_Match3Minigame;
		// From Stage8_Match3Minigame the next state is Stage8_BigBird, and it is saved under
		// GameState.
		States.GoToNextGameState();

		string save = Application.persistentDataPath;
		// After a reset the save is read again. Another data path has no GameState, while the
		// original path gives Stage8_BigBird back.
		Engine.Reset();
		Application.persistentDataPath = save + "-other";
		Assert.Equal(string.Empty, Persistent.Get("GameState"));
		Application.persistentDataPath = save;
		Assert.Equal(GameStatesManager.States.Stage8_BigBird, States.currentState);
	}

	[Fact]
	public void AReplayChangesNeitherTheStateNorTheSave()
	{
		States.currentState = GameStatesManager.States.Stage7_WebWaterMinigame;
		Persistent.Set("PearIs", "YES");
		// With SaveActive off, GoToNextGameState leaves the state where it is and Set writes
		// nothing, so PearIs keeps "YES".
		Persistent.SaveActive = false;
		States.GoToNextGameState();
		Persistent.Set("PearIs", "NO");
		Assert.Equal(GameStatesManager.States.Stage7_WebWaterMinigame, States.currentState);
		Assert.Equal("YES", Persistent.Get("PearIs"));
		Assert.Equal(string.Empty, Persistent.Get("GameState"));
	}

	[Fact]
	public void TheStatesFollowInPlayOrderWithNoStopOnTheNamesThatMarkAPoint()
	{
		// Eight steps from Stage5_SnakeMinigame run through the end of stage 5, all of stage 6 and
		// into stage 7.
		States.currentState = GameStatesManager.States.Stage5_SnakeMinigame;
		var reached = new List<GameStatesManager.States>();
		for (int i = 0; i < 8; i++)
		{
			States.GoToNextGameState();
			reached.Add(States.currentState);
		}
		Assert.Equal(new[] {
			GameStatesManager.States.Stage5_FinalCutScene, GameStatesManager.States.Stage6_Notes, GameStatesManager.States.Stage6_MusicMinigame,
			GameStatesManager.States.Stage6_Kusochek, GameStatesManager.States.Stage6_PuzzleMinigame, GameStatesManager.States.Stage6_FinalCutScene,
			GameStatesManager.States.Stage7_DropsCollection, GameStatesManager.States.Stage7_WebWaterMinigame }, reached);
	}

	[Fact]
	public void TheBirdsStepsAreSavedAndRestoredWhenTheSceneStartsAgain()
	{
		Ptic ptic = null;
		// build is kept so that the second LoadStage below makes the same objects, and the scene's
		// restore can be checked on them.
		System.Action<SceneManager> build = sceneManager =>
		{
			ptic = Make("ptic_zelenyi", null, typeof(Ptic)).GetComponent<Ptic>();
			ptic.ptic = Make("ptic", null, typeof(Animator));
			ptic.peekingOutTrigger = Sprite("peeking out", null, 3, 3, typeof(ClickController));
			ptic.standingTrigger = Sprite("standing", null, 4, 3, typeof(ClickController));
			ptic.pear = Sprite("pear", null, 5, 3, typeof(ClickController), typeof(SpriteController), typeof(Animator), typeof(PearFall));
			// The pear starts fully transparent.
			ptic.pear.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			ptic.breakedPear = Make("broken pear", null, typeof(Animator));
			ptic.breakedPear.SetActive(false);
			ptic.wateringCan = Make("watering can");
			ptic.drops = Make("drops");
			GameObject[] flowers = new GameObject[10];
			for (int i = 0; i < 10; i++)
			{
				flowers[i] = Make("flower " + i, null, typeof(SpriteController));
				// The ten flowers go into Ptic's public fields flower1 to flower10 by reflection.
				typeof(Ptic).GetField("flower" + (i + 1)).SetValue(ptic, flowers[i]);
			}
		};
		LoadStage("Stage8", GameStatesManager.States.Stage8_FoxMinigame, build);
		Assert.Equal(0, ptic.flower10.GetComponent<SpriteController>().Alpha);

		// A click on the standing trigger and then on the peeking-out trigger starts the walk.
		Click(ptic.standingTrigger);
		Click(ptic.peekingOutTrigger);
		Assert.True(ptic.ptic.GetComponent<Animator>().GetBool("walking"));
		// After 4.1 seconds the standing step is saved, while PearIs is still unset.
		Engine.Run(4.1f);
		Assert.Equal("YES", Persistent.Get("PticStanding"));
		Assert.Equal(string.Empty, Persistent.Get("PearIs"));

		// A second click on the standing trigger starts the flowers and then the pear.
		Click(ptic.standingTrigger);
		// the pear fades in after the ten flowers
		Engine.Run(6.15f);
		// At 6.15 seconds the pear is part way through its fade. Two seconds on, all ten flowers
		// and the pear are at full alpha and PearIs is saved.
		Assert.InRange(Alpha(ptic.pear), 0.2f, 0.8f);
		Engine.Run(2);
		Assert.Equal(1, ptic.flower10.GetComponent<SpriteController>().Alpha);
		Assert.Equal(1, ptic.pear.GetComponent<SpriteController>().Alpha);
		Assert.Equal("YES", Persistent.Get("PearIs"));

		Click(ptic.pear);
		Assert.True(ptic.pear.GetComponent<Animator>().GetBool("fall"));
		// the fall animation's last frame calls this
		ptic.pear.GetComponent<PearFall>().AfterPearFall();
		Assert.True(ptic.breakedPear.activeSelf);
		Assert.Equal("YES", Persistent.Get("PearFell"));

		// Loading the same build again restores from the saves. The pear is gone, the broken pear
		// is shown, the bird is in its standing animation and the flowers are already in.
		LoadStage("Stage8", GameStatesManager.States.Stage8_FoxMinigame, build);
		Assert.False(ptic.pear.activeSelf);
		Assert.True(ptic.breakedPear.activeSelf);
		Assert.True(ptic.ptic.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ptic_zelenyi_stoit"));
		Assert.Equal(1, ptic.flower1.GetComponent<SpriteController>().Alpha);
	}

	/// <summary>
	/// Set by LoadWorm and read by the worm tests that follow it.
	/// </summary>
	Worm worm;
	GameObject head, chel12;

	void LoadWorm(params Vector3[] nodes)
	{
		LoadStage("Stage5", GameStatesManager.States.Stage5_PearlsCollection, sceneManager =>
		{
			head = Make("cherv-golova", null, typeof(DorveLixTween));
			// The head's Bezier takes the given nodes as its path.
			head.GetComponent<Bezier>().nodes = new List<Vector3>(nodes);
			head.GetComponent<DorveLixTween>().useDirection = true;
			worm = Sprite("worm", null, 6, 6, typeof(ClickController), typeof(Worm)).GetComponent<Worm>();
			worm.door = Make("door");
			worm.ligth = Make("light", null, typeof(SpriteController));
			worm.flowerClosed = Make("flower closed", null, typeof(SpriteController));
			worm.flowerOpened = Make("flower opened", null, typeof(SpriteController));
			worm.profileReceptionist = Make("profile");
			worm.profileReceptionist.SetActive(false);
			worm.faceReceptionist = Make("face");
			chel12 = Make("chel_12", worm.faceReceptionist.transform, typeof(Animator), typeof(Chel12));
			worm.pearl = Make("pearl");
		});
	}

	[Fact]
	public void TheWormsClickOpensTheFlowerAndTheShellThenTheReceptionistPlays()
	{
		// One segment of four nodes, a small loop between (3, 3) and (4, 4).
		LoadWorm(new Vector3(3, 3), new Vector3(3, 4), new Vector3(4, 4), new Vector3(4, 3));
		Vector3 start = head.transform.position;
		// The head is already moving half a second in, with no click.
		Engine.Run(0.5f);
		Assert.NotEqual(start, head.transform.position);

		Click(worm.gameObject);
		// 4.6 seconds after the click, the door is gone, the pearl and light are shown, and
		// flowerOpened is not yet saved. 9.5 seconds more open the flower and save it.
		Engine.Run(4.6f);
		Assert.False(worm.door.activeSelf);
		Assert.True(worm.pearl.activeSelf);
		Assert.Equal(1, worm.ligth.GetComponent<SpriteController>().Alpha);
		Assert.Equal(string.Empty, Persistent.Get("flowerOpened"));
		Engine.Run(9.5f);
		Assert.Equal(1, worm.flowerOpened.GetComponent<SpriteController>().Alpha);
		Assert.Equal("YES", Persistent.Get("flowerOpened"));
		Assert.True(chel12.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("chel_12_look_at_flower"));

		// Clicking resepshen-rakushka brings up the SceneManager's cache2.
		Click(GameObject.Find("resepshen-rakushka"));
		Assert.True(Scene.cache2.activeSelf);
	}

	[Fact]
	public void ATweenThatSpeedsUpCruisesAtItsTopSpeedUntilItsLastStretch()
	{
		DorveLixTween tween = null;
		Engine.Load(() =>
		{
			tween = Make("mover", null, typeof(DorveLixTween)).GetComponent<DorveLixTween>();
			// Four evenly spaced nodes make a straight path from x 0 to 10 at y 1, so x is the
			// distance travelled.
			tween.GetComponent<Bezier>().nodes = new List<Vector3> { new Vector3(0, 1), new Vector3(10 / 3f, 1), new Vector3(20 / 3f, 1), new Vector3(10, 1) };
			tween.v0 = 1;
			tween.velocity = 3;
			tween.a = 2;
		});
		Engine.Frame();
		tween.Go(true);
		// one second to speed up over 2 units, then 3 units a second
		Engine.Run(2);
		Assert.InRange(tween.transform.position.x, 4.5f, 5.5f);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void TheWormsIdleSwayGoesBackAndForthBetweenItsFirstTwoPoints(int segments)
	{
		Vector3[] nodes = { new Vector3(3, 3), new Vector3(3, 3.5f), new Vector3(3.5f, 3.5f), new Vector3(3.5f, 3), new Vector3(3.5f, 3), new Vector3(3.5f, 2), new Vector3(5, 2), new Vector3(5, 3) };
		// One segment uses nodes 0 to 3, and two segments use all eight. The second segment
		// reaches x 5.
		LoadWorm(nodes[..(segments * 4)]);
		int turns = 0;
		for (int frame = 0; frame < 20 * 60; frame++)
		{
			Engine.Frame();
			// A turn is counted on arriving at nodes[3], then at nodes[0], alternately.
			Vector3 next = turns % 2 == 0 ? nodes[3] : nodes[0];
			if ((head.transform.position - next).magnitude < 0.05f) turns++;
			// Even with two segments the head never leaves x 2.9 to 3.6, so the sway keeps to the
			// first segment.
			Assert.InRange(head.transform.position.x, 2.9f, 3.6f);
		}
		// Four turns are two full trips there and back within the 1200 frames.
		Assert.True(turns >= 4);
	}
}
