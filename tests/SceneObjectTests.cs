/*
 * Covers the shared pieces that every stage uses. These are EventManager routing presses to
 * sprites, DraggingController's drag callbacks, AssetManager's bundles with ImageController, the
 * path and tween movers, looping effects, and AspectUtility's letterbox. Each test builds only the
 * objects its component needs inside Engine.Load. It then drives frames, clicks or screen sizes,
 * and reads positions, alphas or the camera rect back.
 */
using System.Collections.Generic;
using DorveLix;
using Holoville.HOTween.Path;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The pointer, the bundles, the scene's ambient motion and the camera's letterbox.
/// </summary>
public class SceneObjectTests : SceneTest
{
	[Fact]
	public void APressAndReleaseReachTheFrontmostVisibleSprite()
	{
		GameObject back = null, front = null, hud = null;
		Engine.Load(() =>
		{
			Make("EventManager", null, typeof(EventManager));
			back = Sprite("back", null, 2, 2, typeof(ButtonController));
			front = Sprite("front", null, 2, 2, typeof(ButtonController));
			// front and back sit on the same point, and front's higher sorting order puts it in
			// front.
			front.GetComponent<SpriteRenderer>().sortingOrder = 20;
			hud = Sprite("hud", null, 5, 5, typeof(ButtonController));
			Sprite("scene", null, 5, 5).GetComponent<SpriteRenderer>().sortingOrder = 1000;
			// hud is on another sorting layer and still gets the click at (5, 5) over the scene
			// sprite with order 1000, so the layer counts before the order.
			hud.GetComponent<SpriteRenderer>().sortingLayerID = -1719676881;
		});
		List<string> clicked = new List<string>();
		foreach (GameObject button in new[] { back, front, hud })
		{
			button.GetComponent<ButtonController>().OnClick = sender => clicked.Add(sender.name);
		}

		Click(2, 2);
		// Once fully transparent, front is passed over, and the next click reaches back.
		front.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		Click(2, 2);
		Click(5, 5);
		Engine.Run(1.1f);
		// a release away from the pressed button is no click
		Engine.Press(200, 200);
		Engine.Frame();
		Engine.Release(700, 700);
		Engine.Frame();
		// Each button is clicked once, and the release at 700, 700 adds nothing.
		Assert.Equal(new[] { "front", "back", "hud" }, clicked);
	}

	[Fact]
	public void ADragReportsItsStartItsMovesAndItsEndWithTheGrabOffset()
	{
		DraggingController piece = null;
		Engine.Load(() =>
		{
			global::Scene.Stage("stage5", typeof(SoundManager5));
			piece = Sprite("piece", null, 3, 3, typeof(DraggingController)).GetComponent<DraggingController>();
		});
		Engine.Frame();
		Vector2 started = Vector2.zero, moved = Vector2.zero, released = Vector2.zero, placed = Vector2.zero;
		piece.useDelta = true;
		piece.OnDragStarted = (sender, point) => started = point;
		piece.OnDragging = (sender, point) => { moved = point; sender.transform.position = point; };
		piece.OnDragFinished = (sender, point, withDelta) => { released = point; placed = withDelta; };

		// Grabbed at (3.1, 3.1) on a piece at (3, 3), the offset is (0.1, 0.1). With useDelta on,
		// the start reports (3, 3) and the move to (5.1, 4.1) reports (5, 4). The finish gets both
		// the raw point and the offset one.
		Drag(new Vector2(3.1f, 3.1f), new Vector2(5.1f, 4.1f));
		Assert.Equal(new Vector2(3, 3), started);
		Assert.Equal(new Vector2(5, 4), moved);
		Assert.Equal(new Vector2(5.1f, 4.1f), released);
		Assert.Equal(new Vector2(5, 4), placed);

		// released over no collider, where the piece did not follow
		piece.OnDragging = null;
		// The offset is still the pointer less the grab point, so (8.1, 6.1) gives (8, 6) even
		// though the piece stayed at (5, 4).
		Drag(new Vector2(5.1f, 4.1f), new Vector2(8.1f, 6.1f));
		Assert.Equal(new Vector2(8.1f, 6.1f), released);
		Assert.Equal(new Vector2(8, 6), placed);
	}

	[Fact]
	public void BundlesGiveTheStagesSpritesAndAnImageTakesItsOwnFromThem()
	{
		GameObject image = null, missing = null;
		// own is a 1 by 1 sprite, told apart from anything a bundle gives.
		Sprite own = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero, 100);
		Engine.Load(() => Make("AssetManager", null, typeof(AssetManager)));
		AssetManager.Instance.LoadScene("Stage5");
		Assert.Equal("okoshko_lepestok", AssetManager.Instance.GetSprite("hud", "okoshko_lepestok").name);
		// A sprite name that is not in the bundle gives null.
		Assert.Null(AssetManager.Instance.GetSprite("hud", "no such sprite"));

		// the next stage's atlases take the place of the last one's
		AssetManager.Instance.LoadScene("Stage6");
		// Both images are built after Stage6 is loaded. "hud" gives okoshko_notes, while "stage6"
		// gives none, so missing keeps own.
		Engine.Load(() =>
		{
			image = Make("image", null, typeof(Image), typeof(ImageController));
			image.GetComponent<ImageController>().bundleName = "hud";
			image.GetComponent<ImageController>().spriteName = "okoshko_notes";
			missing = Make("missing", null, typeof(Image), typeof(ImageController));
			missing.GetComponent<ImageController>().bundleName = "stage6";
			missing.GetComponent<ImageController>().spriteName = "okoshko_notes";
			missing.GetComponent<Image>().sprite = own;
		});
		Assert.Equal("okoshko_notes", image.GetComponent<Image>().sprite.name);
		Assert.Same(own, missing.GetComponent<Image>().sprite);
	}

	[Fact]
	public void APathMoverGoesAlongItsPathAndBackWithItsSpriteFollowing()
	{
		HoPathController mover = null;
		Engine.Load(() =>
		{
			mover = Make("mover", Make("fishes").transform, typeof(HOPath), typeof(HoPathController)).GetComponent<HoPathController>();
			// The path runs 2 units right, then 2 up: 4 units over 2 seconds, or 2 units a second.
			mover.GetComponent<HOPath>().points = new List<Vector3> { new Vector3(1, 1), new Vector3(3, 1), new Vector3(3, 3) };
			mover.time = 2;
			mover.finishFlipNeeded = true;
			mover.movedSprite = Make("fish").transform;
			// the fish's own turn is kept on top of the path's heading
			mover.movedSprite.eulerAngles = new Vector3(0, 0, 30);
		});
		Engine.Run(0.5f);
		// At 0.5 seconds the fish is 1 unit along, at x 2, and keeps its own 30 degrees over the
		// path's rightward heading.
		Assert.Equal(2, mover.movedSprite.localPosition.x, 1);
		Assert.Equal(30, mover.movedSprite.eulerAngles.z, 0);
		Engine.Run(1);
		Assert.Equal(2, mover.movedSprite.localPosition.y, 1);
		// At 1.5 seconds it is 1 unit up the second leg, and the upward heading's 90 degrees plus
		// its own 30 give 120.
		Assert.Equal(120, mover.movedSprite.eulerAngles.z, 0);
		Engine.Run(0.6f);
		// Past the 2-second end, finishFlipNeeded has mirrored the sprite.
		Assert.Equal(-1, mover.movedSprite.localScale.x);
		Engine.Run(0.9f);
		// By 3 seconds, 1 second into the way back, it has come 2 units back down to (3, 1).
		Assert.Equal(3, mover.transform.position.x, 1);
		Assert.Equal(1, mover.transform.position.y, 1);
	}

	[Fact]
	public void ABubbleFadesInRisesAlongItsPathAndAClickHidesIt()
	{
		GameObject bubble = null;
		Engine.Load(() =>
		{
			Make("EventManager", null, typeof(EventManager));
			Make("AssetManager", null, typeof(AssetManager));
			Make("Sounds", null, typeof(SoundManager9));
			bubble = Sprite("bubble", null, 5, 2, typeof(SpriteController), typeof(ClickController), typeof(DorveLixTween), typeof(BubbleStage9));
			bubble.GetComponent<Bezier>().nodes = new List<Vector3> { new Vector3(5, 2), new Vector3(5, 3), new Vector3(5, 4), new Vector3(5, 5) };
			bubble.GetComponent<DorveLixTween>().velocity = 1;
		});
		Engine.Run(0.5f);
		Assert.Equal(1, bubble.GetComponent<SpriteController>().Alpha);
		// At velocity 1 the bubble has risen about half a unit from y 2 in half a second, already
		// at full alpha.
		Assert.InRange(bubble.transform.position.y, 2.3f, 2.6f);
		Click(bubble);
		// A click clears the bubble at once.
		Assert.Equal(0, Alpha(bubble));
	}

	[Fact]
	public void WavesDriftAndFadeOnTheirCycle()
	{
		GameObject wave = null;
		Engine.Load(() =>
		{
			Make("AssetManager", null, typeof(AssetManager));
			wave = global::Scene.Make("wave", null, 2, 2, typeof(SpriteRenderer), typeof(SpriteController), typeof(Waves));
			wave.GetComponent<Waves>().delta = new Vector3(0, 1, 0);
		});
		// The wave starts at y 2 with delta 1 up, so its end point is y 3.
		Engine.Run(0.5f);
		Assert.Equal(0.5f, Alpha(wave), 1);
		Engine.Run(4);
		Assert.Equal(0.5f, Alpha(wave), 1);
		// At 4.5 seconds it is half faded and 0.09 short of y 3. At about 7 seconds it is there
		// and fully faded.
		Assert.Equal(3 - 0.02f * 4.5f, wave.transform.position.y, 2);
		Engine.Run(2.52f);
		Assert.Equal(3, wave.transform.position.y, 2);
		Assert.Equal(0, Alpha(wave), 1);
	}

	[Fact]
	public void AnAnimatorSwitchesToItsSecondIdle()
	{
		ptah1 bird = null;
		Engine.Load(() => bird = Make("bird", null, typeof(Animator), typeof(ptah1)).GetComponent<ptah1>());
		// switchToIdle(1) sets the Animator's idle2 flag, and switchToIdle(0) clears it.
		bird.switchToIdle(1);
		Assert.True(bird.GetComponent<Animator>().GetBool("idle2"));
		bird.switchToIdle(0);
		Assert.False(bird.GetComponent<Animator>().GetBool("idle2"));
	}

	[Theory]
	[InlineData(1280, 720, false, 0.125f, 0, 0.75f, 1)]
	[InlineData(1280, 1024, false, 0, 0.03125f, 1, 0.9375f)]
	[InlineData(1920, 1080, true, 0.125f, 0, 0.75f, 1)]
	public void TheCameraIsLetterboxedToFourByThree(int width, int height, bool fullScreen, float x, float y, float w, float h)
	{
		// The rect keeps 4:3 inside any window. 1280 by 720 is 16:9, so the width is (4/3) /
		// (16/9) = 0.75, centred at x 0.125. 1280 by 1024 is 5:4, so the height is (5/4) / (4/3) =
		// 0.9375, centred at y 0.03125. Full screen at 1920 by 1080 is 16:9 again.
		Screen.SetResolution(width, height, fullScreen);
		Camera camera = null;
		Engine.Load(() => camera = Make("Main Camera", null, typeof(Camera), typeof(AspectUtility)).GetComponent<Camera>());
		Engine.Frame();
		Assert.Equal(x, camera.rect.x, 3);
		Assert.Equal(y, camera.rect.y, 3);
		Assert.Equal(w, camera.rect.width, 3);
		Assert.Equal(h, camera.rect.height, 3);

		// a resized window is letterboxed again
		Screen.SetResolution(1024, 768, false);
		Engine.Frame();
		Assert.Equal(1, camera.rect.width, 3);
		Assert.Equal(1, camera.rect.height, 3);
	}
}
