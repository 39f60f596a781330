/*
 * Plays the closing scene. Start hides jukGoOut. When PlayCutScene runs, the girl and dog are
 * hidden and jukGoOut is shown with the juk sound. After five seconds both the stage and the game
 * state advance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalCutScene7 : MonoBehaviour {

	// Use this for initialization
	void Start () {
		jukGoOut.SetActive(false);
	}
	
	public void PlayCutScene() {
		// The coroutine is started by its name, so StopCoroutine can stop it with the same string.
		StartCoroutine("StartCutScene");
	}

	public GameObject jukGoOut;

	public GameObject dog;

	public GameObject girl;

	IEnumerator StartCutScene() {
		this.girl.SetActive(false);
		this.dog.SetActive(false);
		this.jukGoOut.SetActive(true);
		((SoundManager7)Singleton<SceneManager>.Instance.GetSoundManager ()).MakeJukSound ();
		yield return new WaitForSeconds (5.0f);
		Singleton<SceneManager>.Instance.GoToNextStage ();
		Singleton<GameStatesManager>.Instance.GoToNextGameState ();
	}
}
