/*
 * Swaps the short snake for the long one and hides the girl, then after six seconds moves to the
 * next stage and the next game state. Awake keeps the long snake hidden until then.
 */
using UnityEngine;
using System.Collections;

public class FinalCutScene5 : MonoBehaviour {

	public GameObject snakeShort;
	public GameObject snakeLong;
	public GameObject standingGirl;

	private void Awake () {
		snakeLong.SetActive(false);	
	}
	
	public void PlayCutScene() 
	{
		StartCoroutine("StartCutScene");
	}

	IEnumerator StartCutScene() 
	{
		snakeShort.SetActive(false);
		snakeLong.SetActive(true);
		standingGirl.SetActive(false);

		yield return new WaitForSeconds(6);
		Singleton<SceneManager>.Instance.GoToNextStage();
		Singleton<GameStatesManager>.Instance.GoToNextGameState();
	}
}
