/*
 * Lets a click on the child object named ptic_telo play the big bird animation once at a time. If
 * the game is at Stage8_BigBird, the click also advances the game state and starts the final cut
 * scene.
 */
using UnityEngine;

public class BigBird : MonoBehaviour {

	public GameObject finalCutScene;
	Animator animator;
	// Use this for initialization
	void Start () {
		transform.ChildWithName("ptic_telo").GetComponent<ClickController>().OnClick = ClickAction;
		animator = GetComponent<Animator>();
	}

	void ClickAction(GameObject sender, Vector2 point)
	{
		// Layer 1 is checked so that clicks during the animation are ignored and do not restart it
		// or the sound.
		if (!animator.GetCurrentAnimatorStateInfo(1).IsName("big bird"))
		{
			(Singleton<SceneManager>.Instance.GetSoundManager() as SoundManager8).MakeChikenSound();
			animator.Play("big bird");
			
			// The state is advanced before the cut scene starts, so this branch runs only once.
			if (Singleton<GameStatesManager>.Instance.currentState == GameStatesManager.States.Stage8_BigBird)
			{
				Singleton<GameStatesManager>.Instance.GoToNextGameState();
				finalCutScene.GetComponent<FinalCutSceneStage8>().PlayCutScene();
			}
		}
	}
}
