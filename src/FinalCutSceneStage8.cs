/*
 * Swaps the girl and dog between plain and scarf versions, and plays a timed ending. PlayCutScene
 * switches to the walking girl after 4 seconds, then 2 seconds later moves to the next stage and
 * game state.
 */
using UnityEngine;
using System.Collections;

public class FinalCutSceneStage8 : MonoBehaviour {
	public GameObject girl;
	public GameObject dog;

	public GameObject girlWithSkaf;
	public GameObject dogWithSkaf;

	public GameObject girlWalkingWithSkaf;

	void Start ()
	{
		girlWalkingWithSkaf.SetActive(false);
		girlWithSkaf.SetActive(false);
		dogWithSkaf.SetActive(false);
		
		// On a later load, a state already at or past the final cut scene shows the scarf versions
		// at once.
		if (Singleton<GameStatesManager>.Instance.currentState >= GameStatesManager.States.Stage8_FinalCutScene)
		{
			ShowSkafs(true);
		}
	}
	
	/// <summary>
	/// Plain and scarf versions are always toggled in opposite directions, so only one pair is
	/// visible.
	/// </summary>
	public void ShowSkafs(bool show)
	{
		girl.SetActive(!show);
		dog.SetActive(!show);
		girlWithSkaf.SetActive(show);
		dogWithSkaf.SetActive(show);
	}
	
	public void PlayCutScene()
	{
		// The coroutine is started by name, so it must stay named StartCutScene.
		StartCoroutine("StartCutScene");
	}
	
	IEnumerator StartCutScene()
	{
		yield return new WaitForSeconds(4);
		
		girlWithSkaf.SetActive(false);
		girlWalkingWithSkaf.SetActive(true);
		
		yield return new WaitForSeconds(2);
		
		Singleton<SceneManager>.Instance.GoToNextStage();
		Singleton<GameStatesManager>.Instance.GoToNextGameState();
	}
}
