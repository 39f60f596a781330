/*
 * Wires the stage's HUD callbacks and scene click targets, and opens the matching mini-game for
 * each. Awake disables saving when the stage is already past its closing cutscene. In that same
 * case, Start restores the chest and puzzle HUD items and hides the finish-animation characters.
 */
using UnityEngine;

public class Stage9ButtonHandlers : ButtonHandlers {

    HUD _hud;

    void HUDClicked(HUD.InterfaceItems interfaceItemType, int counter)
    {

        // The chest item opens game1 and the puzzle item opens game2.
        if (interfaceItemType == HUD.InterfaceItems.Stage9_Chest)
        {
            Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game1);
        }
        
        if (interfaceItemType == HUD.InterfaceItems.Stage9_Pussle)
        {
            Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game2);
        }
    }

    void HUDChanged(HUD.InterfaceItems interfaceItemType, int counter)
    {
        
    }

    void Awake()
    {
        // Runs before Start, so saving is already off when later code in this scene checks
        // Persistent.SaveActive.
        if ((Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Stage9_CloseCutScene))
        {
            Persistent.SaveActive = false;
        }
    }

    void Start () 
    {
        _hud = FindObjectOfType<HUD>();

        _hud.OnClicked = HUDClicked;
        _hud.OnChanged = HUDChanged;
        _hud.OnPauseClicked = () => { Singleton<SceneManager>.Instance.BackToMainMenu(); };
        // Shows a hint only when the scene manager returns an item to hint.
        _hud.OnHintClicked = () => { GameObject itemToHint = Singleton<SceneManager>.Instance.GetHintedItem(); if (itemToHint != null) { _hud.ShowHint(itemToHint); } };
        if ((Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Stage9_CloseCutScene))
        {
            // For a replayed stage, replaces the HUD items with the chest and puzzle items, each
            // created with a count of 0.
            Singleton<HUD>.Instance.SubstituteItems(new GameObject[0], 
                new GameObject[] { Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage9_Chest, 0),
                    Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage9_Pussle, 0)
            });
            GameObject.Find("Scripts").GetComponent<FinishAnimation>().girl.SetActive(false);
            GameObject.Find("Scripts").GetComponent<FinishAnimation>().boy.SetActive(false);
            GameObject.Find("Scripts").GetComponent<FinishAnimation>().dog.SetActive(false);
        }

        GameObject chestClicker = GameObject.Find("chest clicker");
        // Registered as hinted cache 1 before a click handler is attached. The handler opens
        // cache1 only while the state is before the closing cutscene.
        Singleton<SceneManager>.Instance.AddHintedCache1(chestClicker);
        chestClicker.GetComponent<ClickController>().OnClick = ((GameObject sender, Vector2 point) => 
        {
            if ((Singleton<GameStatesManager>.Instance.currentState < GameStatesManager.States.Stage9_CloseCutScene))
            {
                Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache1);
            }
        });
        // Before part 2 of the stage begins, the chest clicker is hidden entirely.
        if ((Singleton<GameStatesManager>.Instance.currentState < GameStatesManager.States.Stage9_StartPart2))
        {
            GameObject.Find("chest clicker").SetActive(false);
        }

        GameObject rusalkaEntry = GameObject.Find("rusalka_entry");
        // The mermaid entry works the same way for cache 2, but it is never hidden.
        Singleton<SceneManager>.Instance.AddHintedCache2(rusalkaEntry);
        rusalkaEntry.GetComponent<ClickController>().OnClick = ((GameObject sender, Vector2 point) =>
        {
            if ((Singleton<GameStatesManager>.Instance.currentState < GameStatesManager.States.Stage9_CloseCutScene))
            {
                Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache2);
            }
        });
        // Called last, after both hinted caches have been registered.
        Singleton<GameStatesManager>.Instance.CheckHintsUsage();
    }

    void Update ()
    {
        
    }
}
