/*
 * Wires the stage's HUD and clickable objects to scene actions. The two minigame HUD items open
 * game1 and game2. Pause returns to the main menu, and hint shows the hinted item when one exists.
 * The two house objects are registered as hint caches and open cache1 and cache2. If the state is
 * past Stage7_FinalCutScene, saving is switched off in Awake, both HUD items are rebuilt with
 * counter 0, and the dog and girl are hidden. If the state is exactly Stage7_FinalCutScene, the
 * cut scene plays on Start.
 */
using UnityEngine;

public class Stage7ButtonHandlers : ButtonHandlers {
	
	
	HUD hud;
	
	void HUDClicked(HUD.InterfaceItems interfaceItemType, int counter)
	{
		if (interfaceItemType == HUD.InterfaceItems.Stage7_BugsVsSnails)
		{
			Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game1);
		}
		if (interfaceItemType == HUD.InterfaceItems.Stage7_WebWater)
		{
			Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game2);
		}
	}
	
	void HUDChanged(HUD.InterfaceItems interfaceItemType, int counter)
	{
	}
	
	void Awake()
	{
		// This runs in Awake, so the flag is already off before any minigame close can test it to
		// replay the cut scene.
		if (Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Stage7_FinalCutScene)
		{
			Persistent.SaveActive = false;
		}
	}
	
	void Start()
	{
		hud = FindObjectOfType<HUD>();
		hud.OnClicked = HUDClicked;
		hud.OnChanged = HUDChanged;
		
		hud.OnPauseClicked = delegate()
		{
			Singleton<SceneManager>.Instance.BackToMainMenu();
		};
		
		hud.OnHintClicked = delegate()
		{
			// The hint is skipped when there is nothing left to hint.
			var item = Singleton<SceneManager>.Instance.GetHintedItem();
			if (item != null)
				hud.ShowHint(item);
		};
		
		if (Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Stage7_FinalCutScene)
		{
			// Passes an empty first array and supplies the two minigame items, so they stay
			// available when the stage is revisited.
			Singleton<HUD>.Instance.SubstituteItems(new GameObject[0], new GameObject[]
			                                        {
				Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage7_WebWater,0),
				Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage7_BugsVsSnails,0)
			});
			
			// FinalCutScene7 must sit on the same object as this handler.
			GetComponent<FinalCutScene7>().dog.SetActive(false);
			GetComponent<FinalCutScene7>().girl.SetActive(false);
		}
		
		
		GameObject griboDom = GameObject.Find("grib_domik");
		
		Singleton<SceneManager>.Instance.AddHintedCache1(griboDom);
		
		griboDom.GetComponent<ClickController>().OnClick = delegate(GameObject sender, Vector2 point)
		{
			Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache1);
		};
		
		GameObject ulitkaDom = GameObject.Find("ulitka_dom");
		
		Singleton<SceneManager>.Instance.AddHintedCache2(ulitkaDom);
		
		ulitkaDom.GetComponent<ClickController>().OnClick = delegate(GameObject sender, Vector2 point)
		{
			Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache2);
		};
		
		if (Singleton<GameStatesManager>.Instance.currentState == GameStatesManager.States.Stage7_FinalCutScene)
		{
			GetComponent<FinalCutScene7>().PlayCutScene();
		}
			
		Singleton<GameStatesManager>.Instance.CheckHintsUsage();
	}
}
