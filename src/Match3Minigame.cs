/*
 * Links the match-3 Game's completion to the mini-game window. Finishing offers the complete
 * button and, only while the state is Stage8_Match3Minigame, advances the state and calls
 * ShowSkafs. Closing the window in Stage8_FinalCutScene with saving active plays the cut scene.
 */
using UnityEngine;

public class Match3Minigame : MiniGame
{
    public GameObject finalCutScene;

	// Use this for initialization
	void Start ()
    {
        GetComponent<Game>().OnComplete = OnComplete;
	}

    private void OnComplete() {
        closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();

        if (Singleton<GameStatesManager>.Instance.GetCurrentGameState() == GameStatesManager.States.Stage8_Match3Minigame)
        {
            Singleton<GameStatesManager>.Instance.GoToNextGameState();

            finalCutScene.GetComponent<FinalCutSceneStage8>().ShowSkafs(true);
        }
    }

    public override void OnClose() {
        base.OnClose ();
        if(Singleton<GameStatesManager>.Instance.currentState == GameStatesManager.States.Stage8_FinalCutScene && Persistent.SaveActive)
            finalCutScene.GetComponent<FinalCutSceneStage8>().PlayCutScene();
    }
}
