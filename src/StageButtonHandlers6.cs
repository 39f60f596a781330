/*
 * Wires this scene's HUD and objects at load. Once the game state is past Stage5_4_Lifted, Awake
 * turns off Persistent.SaveActive and Start adds the Music and Puzzle items to the HUD, whose
 * clicks open game1 and game2. Start also sets the manikins and dog animating, and makes the open
 * window a hint target that opens cache1. When the state is exactly Stage6_FinalCutScene, Start
 * also plays the final cut scene.
 */
using UnityEngine;

public class StageButtonHandlers6 : ButtonHandlers
{
	private HUD hud;

	private OpenDoor openDoor;

	private void HUDClicked(HUD.InterfaceItems interfaceItemType, int counter)
	{
		if (interfaceItemType == HUD.InterfaceItems.Stage6_Music)
		{
			Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game1);
		}
		if (interfaceItemType == HUD.InterfaceItems.Stage6_Puzzle)
		{
			Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.game2);
		}
	}

	private void HUDChanged(HUD.InterfaceItems interfaceItemType, int counter)
	{
	}

	private void Awake()
	{
		// Done in Awake, so saving is off before any Start in the scene runs. The same state test
		// gates the HUD items and hidden figures in Start.
		if (Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Stage5_4_Lifted)
		{
			Persistent.SaveActive = false;
		}
	}
	private void Start()
	{
		this.hud = Singleton<SceneManager>.Instance.hud;
		this.hud.OnClicked = this.HUDClicked;
		this.hud.OnChanged = this.HUDChanged;
		this.hud.OnPauseClicked = delegate()
		{
			Singleton<SceneManager>.Instance.BackToMainMenu();
		};
		this.hud.OnHintClicked = delegate()
		{
			GameObject hintedItem = Singleton<SceneManager>.Instance.GetHintedItem();
			// GetHintedItem can return null, and in that case the hint button does nothing.
			if (hintedItem != null)
			{
				this.hud.ShowHint(hintedItem);
			}
		};
		if (Singleton<GameStatesManager>.Instance.currentState > GameStatesManager.States.Stage5_4_Lifted)
		{
			Singleton<HUD>.Instance.SubstituteItems(new GameObject[0], new GameObject[]
			{
				Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage6_Music, 0),
				Singleton<HUD>.Instance.CreateInterfaceItem(HUD.InterfaceItems.Stage6_Puzzle, 0)
			});
			GetComponent<FinalCutScene6>().GirlStanding.SetActive(false);
			GetComponent<FinalCutScene6>().dogStanding.SetActive(false);
		}
		// GameObject.Find returns null when no active object named _Stage exists, so the scene
		// needs one.
		Transform stage = GameObject.Find("_Stage").transform;
		stage.ChildWithName("manikin with bell").GetComponent<Animator>().SetBool("active", true);
		stage.ChildWithName("manikin with contrabass").GetComponent<Animator>().SetBool("active", true);
		stage.ChildWithName("manikin with drum").GetComponent<Animator>().SetBool("active", true);
		stage.ChildWithName("manikin with piano").GetComponent<Animator>().SetBool("active", true);
		stage.ChildWithName("manikin with violin").GetComponent<Animator>().SetBool("active", true);
		stage.ChildWithName("manikin with violin 2").GetComponent<Animator>().SetBool("active", true);
		stage.ChildWithName("sobachka").GetComponent<Animator>().SetBool("active", true);
		GameObject openWindow = GameObject.Find("okno-otkrytoe");
		Singleton<SceneManager>.Instance.AddHintedCache1(openWindow);
		openWindow.GetComponent<ButtonController>().OnClick = delegate(GameObject sender)
		{
			Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache1);
		};
		// The cut scene plays only when the scene loads in exactly this state.
		if (Singleton<GameStatesManager>.Instance.currentState == GameStatesManager.States.Stage6_FinalCutScene)
		{
			GetComponent<FinalCutScene6>().PlayCutScene();
		}
		Singleton<GameStatesManager>.Instance.CheckHintsUsage();
	}

}
