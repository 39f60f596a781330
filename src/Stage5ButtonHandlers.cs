/*
 * Connects stage 5's HUD, hint and scene objects. The HUD callbacks open mini-games for the
 * camomile and snake items, return to the main menu, and show hints. When the current state is
 * past Finished, Awake turns off saving and Start restores those two items and hides two objects
 * of the final cut scene. Start also makes the newspaper open the first cache, registers the
 * reception shell as the second hinted cache, and plays the cut scene if the game is in that
 * state.
 */
using UnityEngine;

public class Stage5ButtonHandlers : ButtonHandlers
{
    private HUD hud;

    void HUDClicked(HUD.InterfaceItems interfaceItemType, int counter)
    {
        // Each item opens its own mini-game. Other item types are ignored.
        if (interfaceItemType == HUD.InterfaceItems.Stage5_Camomile)
        {
            Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game1);
            return;
        }
        if (interfaceItemType == HUD.InterfaceItems.Stage5_Snake)
        {
            Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game2);
            return;
        }
    }

    void HUDChanged(HUD.InterfaceItems interfaceItemType, int counter)
    {
    }

    void Awake()
    {
        // Awake runs before Start, so saving is already off when Start restores items in this
        // replayed state.
        if (Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Finished)
        {
            Persistent.SaveActive = false;
        }
    }

    void Start()
    {
        this.hud = Singleton<SceneManager>.Instance.hud;
        this.hud.OnClicked = HUDClicked;
        this.hud.OnChanged = HUDChanged;
        this.hud.OnPauseClicked = (() => {
            Singleton<SceneManager>.Instance.BackToMainMenu();
        });
        this.hud.OnHintClicked = (() => {
            // A null hint target leaves the HUD unchanged.
            GameObject hintObject = Singleton<SceneManager>.Instance.GetHintedItem();
            if (hintObject != null)
            {
                this.hud.ShowHint(hintObject);
            }
        });
        if (Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Finished)
        {
            // The inventory is replaced with the camomile and snake items, each created with
            // counter 0.
            Singleton<HUD>.Instance.SubstituteItems(new GameObject[]{}, new GameObject[]{Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage5_Camomile, 0), Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage5_Snake, 0)});
            GetComponent<FinalCutScene5>().snakeShort.SetActive(false);
            GetComponent<FinalCutScene5>().standingGirl.SetActive(false);
        }
        GameObject gazeta = GameObject.Find("11_gazeta");
        Singleton<SceneManager>.Instance.AddHintedCache1(gazeta);
        gazeta.GetComponent<ClickController>().OnClick = ((GameObject sender, Vector2 point) => {
            Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache1);
        });
        GameObject receptionShell = GameObject.Find("resepshen-rakushka");
        // Only the hint is registered here. Worm assigns the shell's click handler.
        Singleton<SceneManager>.Instance.AddHintedCache2(receptionShell);
        if (Singleton<GameStatesManager>.Instance.currentState == GameStatesManager.States.Stage5_FinalCutScene)
        {
            GetComponent<FinalCutScene5>().PlayCutScene();
        }
        // CheckHintsUsage runs last, after all hint targets are registered.
        Singleton<GameStatesManager>.Instance.CheckHintsUsage();
    }
}
