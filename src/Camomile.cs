/*
 * Runs a dial puzzle: dragging across a zone spins a flower sprite, and each release checks the
 * flower's angle against the next of four target ranges. Setup wires the drag callbacks and, if
 * the saved state is past this puzzle, shows the shells open. A wrong release plays the error
 * sound and calls Init, which drops progress back to the first range. Four right releases in a row
 * open the shells, show the complete button and advance the game state.
 */
using UnityEngine;

public class Camomile : MiniGame {

	private SpriteController shellOpened1, shellOpened2, shellOpened3, shellOpened4;
	private SpriteController shellLight1, shellLight2, shellLight3, shellLight4;
	private AudioSource audioSource;
	private GameObject camomile;
	/// <summary>
	/// Number of target angles matched so far, from 0 to 4; it is set to 5 after completion so that
	/// later releases match no branch.
	/// </summary>
	private int counter;
	private bool correct;
	private Vector2 prevPosition;
	
	public override void Setup() {
		base.Setup ();

		audioSource = GetComponent<AudioSource>();
	
		shellOpened1 = GameObject.Find("rakushka1 open").GetComponent<SpriteController>();
		shellOpened2 = GameObject.Find("rakushka2 open").GetComponent<SpriteController>();
		shellOpened3 = GameObject.Find("rakushka3 open").GetComponent<SpriteController>();
		shellOpened4 = GameObject.Find("rakushka4 open").GetComponent<SpriteController>();
		
		shellLight1 = GameObject.Find("rakushka1 svet").GetComponent<SpriteController>();
		shellLight2 = GameObject.Find("rakushka2 svet").GetComponent<SpriteController>();
		shellLight3 = GameObject.Find("rakushka3  svet").GetComponent<SpriteController>();
		shellLight4 = GameObject.Find("rakushka4 svet").GetComponent<SpriteController>();
		
		GameObject camomileZone = GameObject.Find("fon_romashka");
		// The drag callbacks are taken from the background zone object, not from the flower sprite
		// itself.
		camomileZone.GetComponent<DraggingController>().OnDragStarted = OnDragStarted;
		camomileZone.GetComponent<DraggingController>().OnDragging = OnDragging;
		camomileZone.GetComponent<DraggingController>().OnDragFinished = OnDragFinished;
		
		camomile = GameObject.Find("romashka");

		// A saved game state past Stage5_CamomileMinigame means this puzzle was already solved, so
		// the shells start out open.
		if(Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Stage5_CamomileMinigame) {
			GameObject shellOpenedAll = GameObject.Find("rakushki-kresla-otkrytye");
			shellOpenedAll.GetComponent<SpriteController>().Alpha = 1f;
		
			GameObject shellClosedAll = GameObject.Find("rakushki-kresla zakrytye");
			shellClosedAll.GetComponent<SpriteController>().Alpha = 0;

			shellOpened1.Alpha = 1;
			shellOpened2.Alpha = 1;
			shellOpened3.Alpha = 1;
			shellOpened4.Alpha = 1;
		}
	}
	
	/// <summary>
	/// Resets only the shell sprites and the match count; the flower keeps its current angle.
	/// </summary>
	public override void Init() {
		shellOpened1.Alpha = 0;
		shellOpened2.Alpha = 0;
		shellOpened3.Alpha = 0;
		shellOpened4.Alpha = 0;
		shellLight1.Alpha = 0;
		shellLight2.Alpha = 0;
		shellLight3.Alpha = 0;
		shellLight4.Alpha = 0;
		
		counter = 0;
		correct = true;
	}
	
	private void OnDragStarted(GameObject sender, Vector2 point) {
		prevPosition = point;
	}
	
	private void OnDragging(GameObject sender, Vector2 point) {
		// Pointer speed in world units per second; e.g. a 0.001 move over a 0.02 s frame gives
		// 0.05, which stops the sound.
		if(((point - prevPosition).magnitude / Time.deltaTime) < 0.1f) {
			audioSource.Stop();
		} else {
			if(!audioSource.isPlaying) {
				audioSource.volume = SoundManager.soundVolume;
				audioSource.Play();
			}
		}
		camomile.transform.eulerAngles += new Vector3(0, 0, deltaRotation(point, prevPosition));
		prevPosition = point;
	}
	
	private void OnDragFinished(GameObject sender, Vector2 point, Vector2 pointWithDelta) {
		audioSource.Stop();
		
		// The modulo and the negative fix keep the angle in [0, 360) for the range checks below.
		float rotation = camomile.transform.eulerAngles.z % 360;
		if(rotation < 0)
			rotation += 360;
		// Targets in order are 25–40, 150–165, 83–98 and 314–329 degrees, all bounds exclusive;
		// e.g. 30 lights the first shell, while 25 or 40 counts as wrong.
		if(counter == 0) {
			if(rotation > 25 && rotation < 40) {
				shellLight1.Alpha = 1;
				counter++;
			} else {
				Singleton<SceneManager>.Instance.GetSoundManager().MakeErrorSound();
				Init();
			}
		} else if(counter == 1) {
			if(rotation > 150 && rotation < 165) {
				shellLight2.Alpha = 1;
				counter++;
			} else {
				Singleton<SceneManager>.Instance.GetSoundManager().MakeErrorSound();
				Init();
			}
		} else if(counter == 2) {
			if(rotation > 83 && rotation < 98) {
				shellLight3.Alpha = 1;
				counter++;
			} else {
				Singleton<SceneManager>.Instance.GetSoundManager().MakeErrorSound();
				Init();
			}
		} else if(counter == 3) {
			if(rotation > 314 && rotation < 329) {
				shellLight4.Alpha = 1;
				counter++;
			} else {
				Singleton<SceneManager>.Instance.GetSoundManager().MakeErrorSound();
				Init();
			}
		}
		
		// Reached once, on the release that matches the fourth range; the counter then moves to 5,
		// so no later release matches anything.
		if(counter == 4) {
			GameObject shellOpenedAll = GameObject.Find("rakushki-kresla-otkrytye");
			shellOpenedAll.GetComponent<SpriteController>().Alpha = 1f;
		
			GameObject shellClosedAll = GameObject.Find("rakushki-kresla zakrytye");
			shellClosedAll.GetComponent<SpriteController>().Alpha = 0;

			shellOpened1.Alpha = 1;
			shellOpened2.Alpha = 1;
			shellOpened3.Alpha = 1;
			shellOpened4.Alpha = 1;
		
			closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();
			Singleton<GameStatesManager>.Instance.GoToNextGameState();
			counter++;
		}
	}
	
	/// <summary>
	/// Turns a pointer step into degrees from the motion around the flower's centre. Horizontal
	/// motion is reversed above the centre and vertical motion is reversed left of it, and the sum
	/// is scaled by 72 degrees per world unit. E.g. a step 0.1 to the right with the pointer above
	/// the centre returns -7.2.
	/// </summary>
	private float deltaRotation(Vector2 p1, Vector2 p2) {
		float dx1 = p1.x - p2.x;
		if(p1.y > camomile.transform.position.y)
			dx1 = -dx1;
		float dy1 = p1.y - p2.y;
		
		if(p1.x < camomile.transform.position.x)
			dy1 = -dy1;
		return (dx1 + dy1) / 5 * 360;
	}
}
