/*
 * Stages a cut scene around the characters juk, girl and dog. Start hides juk and, depending on
 * the game state, either hides girl and dog or shows them at fixed poses with their animators off.
 * PlayCutScene shows juk, waits four seconds, then shows girl and dog and sets their Animator flag
 * "active".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JukCutSceneStage8 : MonoBehaviour {

    public GameObject juk;
    public GameObject girl;
    public GameObject dog;

	void Start () {
		juk.SetActive(false);

        // This comparison relies on the order of the States values: every state up to
        // Stage8_FoxMinigame hides girl and dog.
        if (Singleton<GameStatesManager>.Instance.currentState <= GameStatesManager.States.Stage8_FoxMinigame)
		{
			girl.SetActive(false);
			dog.SetActive(false);
		}
		else
		{
			girl.SetActive(true);
			dog.SetActive(true);

			girl.GetComponent<Animator>().enabled = false;
			dog.GetComponent<Animator>().enabled = false;

			girl.transform.position = new Vector3(2.93f, 4.25f);
			girl.transform.localScale = new Vector3(0.69f, 0.69f);

			dog.transform.position = new Vector3(3.59f, 2.96f);
			dog.transform.localScale = new Vector3(1f, 1f);
		}
		
	}

    public void PlayCutScene()
    {
		StartCoroutine("StartCutScene");
    }

	IEnumerator StartCutScene()
    {
        juk.SetActive(true);
	    yield return new WaitForSeconds(4f);

		girl.SetActive(true);
		dog.SetActive(true);

		girl.GetComponent<Animator>().SetBool("active", true);
		dog.GetComponent<Animator>().SetBool("active", true);
    }

}
