/*
 * Plays stage 6's closing scene. Start hides the open window and the walking girl and dog.
 * PlayCutScene swaps the standing figures for the walking ones, shows the window, and after four
 * seconds moves to the next stage and game state.
 */
using System.Collections;
using UnityEngine;

public class FinalCutScene6 : MonoBehaviour
{
    public GameObject openedWindow;
    public GameObject GirlStanding;
    public GameObject dogStanding;
    public GameObject girlWalking;
    public GameObject dogWalking;

    void Start()
    {
        this.openedWindow.SetActive(false);
        girlWalking.SetActive(false);
        dogWalking.SetActive(false);
    }

    public void PlayCutScene()
    {
        // The coroutine is started by name, so the string must match the method name exactly.
        this.StartCoroutine("StartCutScene");
    }

    private IEnumerator StartCutScene()
    {
        this.GirlStanding.SetActive(false);
        this.dogStanding.SetActive(false);
        this.girlWalking.SetActive(true);
        this.dogWalking.SetActive(true);
        this.openedWindow.SetActive(true);
        yield return new WaitForSeconds(4f);
        Singleton<SceneManager>.Instance.GoToNextStage();
        Singleton<GameStatesManager>.Instance.GoToNextGameState();
    }
}
