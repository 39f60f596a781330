/*
 * Wires the stage's HUD and scene objects at load. HUD item clicks open the two mini-games, pause
 * returns to the main menu, and the hint button shows the hinted item when there is one. Clicking
 * grusha and lodka_pered opens the two cache mini-games, and both objects are registered as hint
 * targets. When the saved state is past the final cut scene, both mini-game items are put back
 * into the HUD and the cut-scene characters are hidden; at the cut-scene state itself, the cut
 * scene plays.
 */
using UnityEngine;

public class Stage8ButtonHandlers : ButtonHandlers {

    HUD hud;

    /// <summary>
    /// Items are matched by type only; the counter is ignored.
    /// </summary>
    void HUDClicked(HUD.InterfaceItems interfaceItemType, int counter) {
        if (interfaceItemType == HUD.InterfaceItems.Stage8_FoxAndCheese)
            Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game1);
        if (interfaceItemType == HUD.InterfaceItems.Stage8_Match3)
            Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game2);
    }

    /// <summary>
    /// Change notifications are accepted and ignored.
    /// </summary>
    void HUDChanged(HUD.InterfaceItems interfaceItemType, int counter) {
    }

    /// <summary>
    /// Runs before Start: past its final cut scene the stage is only revisited, and saving is turned
    /// off so replays change nothing.
    /// </summary>
    void Awake() {
        if (Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Stage8_FinalCutScene)
            Persistent.SaveActive = false;
    }

    // Use this for initialization
    void Start () {
        hud = FindObjectOfType<HUD>();
        hud.OnClicked = HUDClicked;
        hud.OnChanged = HUDChanged;

        hud.OnPauseClicked = () =>
        {
            Singleton<SceneManager>.Instance.BackToMainMenu();
        };

        hud.OnHintClicked = () =>
        {
            GameObject item = Singleton<SceneManager>.Instance.GetHintedItem();
            if (item != null)
            {
                hud.ShowHint(item);
            }
        };

        if (Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Stage8_FinalCutScene) {
            // Passes an empty first array and a new item for each mini-game, created with counter
            // 0, so the HUD click handler above can open either game again.
            Singleton<HUD>.Instance.SubstituteItems(
                                                    new GameObject[] {},
                                                    new GameObject[] {
                                                                        Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage8_FoxAndCheese, 0),
                                                                        Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage8_Match3, 0)
                                                                     }
                                                    );

            // Hides the girl and dog of the cut scene, in both their Skaf and plain versions.
            GetComponent<FinalCutSceneStage8>().girlWithSkaf.SetActive(false);
            GetComponent<FinalCutSceneStage8>().dogWithSkaf.SetActive(false);
            GetComponent<FinalCutSceneStage8>().girl.SetActive(false);
            GetComponent<FinalCutSceneStage8>().dog.SetActive(false);
        }

        GameObject grusha = GameObject.Find("grusha");
        Singleton<SceneManager>.Instance.AddHintedCache1(grusha);
        grusha.GetComponent<ClickController>().OnClick = 
            (sender, point) => 
            {
                Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache1);
            };


        GameObject lodka = GameObject.Find("lodka_pered");
        Singleton<SceneManager>.Instance.AddHintedCache2(lodka);
        lodka.GetComponent<ClickController>().OnClick = 
            (sender, point) => 
            {
                Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache2);
            };
        // Entering at the cut-scene state plays it here, after the click handlers are already in
        // place.
        if (Singleton<GameStatesManager>.Instance.currentState == GameStatesManager.States.Stage8_FinalCutScene)
        {
            GetComponent<FinalCutSceneStage8>().PlayCutScene();
        }

        // Runs only after both hint targets have been registered.
        Singleton<GameStatesManager>.Instance.CheckHintsUsage();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
