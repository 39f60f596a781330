/*
 * Runs the in-game HUD: a vertical column of counter items for each game state, the hint and pause
 * buttons, and a corner hint marker. Awake hooks the game-state start and finish callbacks and
 * builds the type-to-name and group tables. A start waits out any running substitution, then
 * builds items with CreateInterfaceItem. A finish fades out everything in _items. Both go through
 * SubstituteItems and then SubstituteFadedItems, which destroys old items and places and fades in
 * new ones, with isSubstituting guarding the handover. Item clicks and counter changes are
 * forwarded through OnClicked and OnChanged, and ShowHint/HideHint move and fade one of four hint
 * objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core.Easing;

public class HUD : Singleton<HUD> 
{
	/// <summary>
	/// The hundreds part of each value is the stage and the rest tells items of a stage apart, so
	/// values stay distinct. Stage9 entries are not in numeric order, but each value is still
	/// unique. The enum is the key of both dictionaries below.
	/// </summary>
	public enum InterfaceItems
	{
		_Empty = 0,
		
		Stage1_Berries = 100 + 10, // 10 - номер этапа игры
		
		Stage2_Sock = 200 + 10, // 10 - номер этапа игры
		Stage2_10Differences = 200 + 20,
		Stage2_Egg = 200 + 30,
		Stage2_Bush = 200 + 40,
		Stage2_Puzzle = 200 + 50,

		Stage3_Test = 300 + 0, // 0 - заглушка, на реальном этапе не используется

		Stage4_Kamen = 400 + 0,
		Stage4_Chelovechek = 400 + 1,
		Stage4_Kluch = 400 + 2,
		Stage4_RedBerry = 400 + 3,
		Stage4_PinkBerry = 400 + 4,
		Stage4_BlueBerry = 400 + 5,
		Stage4_Berries = 400 + 6,

        Stage5_Petals = 500 + 10, // 10 - номер этапа игры
        Stage5_Camomile = 500 + 20,
        Stage5_Pearls = 500 + 30,
        Stage5_Snake = 500 + 40,

        Stage6_Notes = 600 + 10,
        Stage6_Music = 600 + 20,
        Stage6_Kusochek = 600 + 30,
        Stage6_Puzzle = 600 + 40,

        Stage7_Bugs = 700 + 10,
        Stage7_Snails = 700 + 11,
        Stage7_BugsVsSnails = 700 + 20,
        Stage7_Drops = 700 + 30,
        Stage7_WebWater = 700 + 40,

        Stage8_Cheese = 800 + 10,
        Stage8_FoxAndCheese = 800 + 20,
        Stage8_Fishes1 = 800 + 30,
        Stage8_Fishes2 = 800 + 40,
        Stage8_Fishes3 = 800 + 50,
        Stage8_Match3 = 800 + 60,

        Stage9_Worms = 900 + 10,
        Stage9_Chest = 900 + 40,
        Stage9_Spares = 900 + 30,
        Stage9_Pussle = 900 + 20,

		End = 1000
	}

	public GameObject quad1;
	public GameObject quad2;
	public GameObject quad3;
	public GameObject quad4;
	public GameObject elements;
	public GameObject interScenesFade;
	public GameObject cutSceneFade;

	public GameObject hintUpLeft;
	public GameObject hintUpRight;
	public GameObject hintDownLeft;
	public GameObject hintDownRight;
	public GameObject hintProgress;

	/// <summary>
	/// Each grouped type maps to its whole group, itself included.
	/// </summary>
	private Dictionary<InterfaceItems, InterfaceItems[]> groups; // в ключе - индекс, в значении - его группы
	private Dictionary<InterfaceItems, string> interfaceItemNames; // сопоставление типа элемента с его именем, согласно требованию художника

	public delegate void ItemAction (InterfaceItems interfaceItemType, int counter);
	/// <summary>
	/// Raised with the item's type and its counter as it is at the moment of the click.
	/// </summary>
	public ItemAction OnClicked;
	/// <summary>
	/// Forwards InterfaceItemController.OnChanged from every created item.
	/// </summary>
	public ItemAction OnChanged;

	public delegate void ClickAction ();
	public ClickAction OnPauseClicked;
	public ClickAction OnHintClicked;
	/// <summary>
	/// The hint object now shown, or null when none is shown; ShowHint refuses to run while it is
	/// set.
	/// </summary>
	GameObject currentHint = null;

	/// <summary>
	/// Items currently in the HUD, in the order SubstituteFadedItems added them;
	/// InterfaceItemByType searches them by name.
	/// </summary>
	private List<GameObject> _items;

	/// <summary>
	/// The state callbacks are assigned with '=', so they replace any handler already held by
	/// GameStatesManager rather than adding to it.
	/// </summary>
	void Awake()
	{
		// подписаться на смену состояния игры
		Singleton<GameStatesManager>.Instance.OnStartGameStateHUD = OnStartGameStateHUD;
		Singleton<GameStatesManager>.Instance.OnFinishGameStateHUD = OnFinishGameStateHUD;

		// сопоставить имена
		interfaceItemNames = new Dictionary<InterfaceItems, string>();
		// These strings become the GameObject names and the sprite names looked up in the "hud"
		// bundle, and InterfaceItemByType compares against them, so spaces and underscores must
		// stay exactly as written. A type with no entry here makes CreateInterfaceItem throw
		// KeyNotFoundException, as Dictionary does for a missing key.
		interfaceItemNames.Add (InterfaceItems.Stage1_Berries, "okoshko_jagoda");
		
		interfaceItemNames.Add (InterfaceItems.Stage2_Sock, "okoshko_noski");
		interfaceItemNames.Add (InterfaceItems.Stage2_Bush, "okoshko_trava");
		interfaceItemNames.Add (InterfaceItems.Stage2_10Differences, "okoshko_10_otlichii");
		interfaceItemNames.Add (InterfaceItems.Stage2_Egg, "okoshko_skorlupka");
		interfaceItemNames.Add (InterfaceItems.Stage2_Puzzle, "okoshko_korzina");
		
		interfaceItemNames.Add (InterfaceItems.Stage4_Kamen, "okoshko_kamen");
		interfaceItemNames.Add (InterfaceItems.Stage4_Chelovechek, "okoshko_chelovechek");
		interfaceItemNames.Add (InterfaceItems.Stage4_Kluch, "okoshko kluch");
		interfaceItemNames.Add (InterfaceItems.Stage4_RedBerry, "okoshko jagoda krasnaya");
		interfaceItemNames.Add (InterfaceItems.Stage4_PinkBerry, "okoshko jagoda rozovaya");
		interfaceItemNames.Add (InterfaceItems.Stage4_BlueBerry, "okoshko jagoda siniaya");
		interfaceItemNames.Add (InterfaceItems.Stage4_Berries, "okoshko_jagody");
		
		interfaceItemNames.Add (InterfaceItems.Stage5_Petals, "okoshko_lepestok");
		interfaceItemNames.Add (InterfaceItems.Stage5_Camomile, "okoshko_camomile");
		interfaceItemNames.Add (InterfaceItems.Stage5_Pearls, "okoshko_gemchuzhina");
		interfaceItemNames.Add (InterfaceItems.Stage5_Snake, "okoshko_zmeika");
		
		interfaceItemNames.Add (InterfaceItems.Stage6_Notes, "okoshko_notes");
		interfaceItemNames.Add (InterfaceItems.Stage6_Music, "okoshko_music");
		interfaceItemNames.Add (InterfaceItems.Stage6_Kusochek, "okoshko_kusochek");
		interfaceItemNames.Add (InterfaceItems.Stage6_Puzzle, "okoshko_puzzle");

		interfaceItemNames.Add (InterfaceItems.Stage7_Bugs, "okoshko_bugs");
		interfaceItemNames.Add (InterfaceItems.Stage7_Snails, "okoshko_snails");
		interfaceItemNames.Add (InterfaceItems.Stage7_BugsVsSnails, "okoshko_bugs_vs_snails");
		interfaceItemNames.Add (InterfaceItems.Stage7_Drops, "okoshko_drops");
		interfaceItemNames.Add (InterfaceItems.Stage7_WebWater, "okoshko_web_water");

		interfaceItemNames.Add (InterfaceItems.Stage8_Cheese, "okoshko_syr");
		interfaceItemNames.Add (InterfaceItems.Stage8_FoxAndCheese, "okoshko_lisa");
		interfaceItemNames.Add (InterfaceItems.Stage8_Fishes1, "okoshko_ryba_ros");
		interfaceItemNames.Add (InterfaceItems.Stage8_Fishes2, "okoshko_konek");
		interfaceItemNames.Add (InterfaceItems.Stage8_Fishes3, "okoshko_ryba_sin");
		interfaceItemNames.Add (InterfaceItems.Stage8_Match3, "okoshko_tri");

		interfaceItemNames.Add (InterfaceItems.Stage9_Worms, "okoshko_chervyaki");
		interfaceItemNames.Add (InterfaceItems.Stage9_Pussle, "okoshko_apparat");
		interfaceItemNames.Add (InterfaceItems.Stage9_Spares, "okoshko_vint");
		interfaceItemNames.Add (InterfaceItems.Stage9_Chest, "okoshko_sunduk");

		// сопоставить группы
		groups = new Dictionary<InterfaceItems, InterfaceItems[]>();
		// Every member of a group needs its own entry listing the full group. Types with no entry
		// are judged alone by IsStateComplete and count as complete.
		groups.Add (InterfaceItems.Stage2_Egg, new InterfaceItems[]{InterfaceItems.Stage2_Egg, InterfaceItems.Stage2_Bush});
		groups.Add (InterfaceItems.Stage2_Bush, new InterfaceItems[]{InterfaceItems.Stage2_Egg, InterfaceItems.Stage2_Bush});

		groups.Add (InterfaceItems.Stage4_RedBerry, new InterfaceItems[]{InterfaceItems.Stage4_RedBerry, InterfaceItems.Stage4_BlueBerry, InterfaceItems.Stage4_PinkBerry});
		groups.Add (InterfaceItems.Stage4_BlueBerry, new InterfaceItems[]{InterfaceItems.Stage4_RedBerry, InterfaceItems.Stage4_BlueBerry, InterfaceItems.Stage4_PinkBerry});
		groups.Add (InterfaceItems.Stage4_PinkBerry, new InterfaceItems[]{InterfaceItems.Stage4_RedBerry, InterfaceItems.Stage4_BlueBerry, InterfaceItems.Stage4_PinkBerry});

		groups.Add (InterfaceItems.Stage7_Bugs, new InterfaceItems[]{InterfaceItems.Stage7_Bugs, InterfaceItems.Stage7_Snails});
		groups.Add (InterfaceItems.Stage7_Snails, new InterfaceItems[]{InterfaceItems.Stage7_Bugs, InterfaceItems.Stage7_Snails});
		
		groups.Add (InterfaceItems.Stage8_Fishes1, new InterfaceItems[]{InterfaceItems.Stage8_Fishes1, InterfaceItems.Stage8_Fishes2, InterfaceItems.Stage8_Fishes3});
		groups.Add (InterfaceItems.Stage8_Fishes2, new InterfaceItems[]{InterfaceItems.Stage8_Fishes1, InterfaceItems.Stage8_Fishes2, InterfaceItems.Stage8_Fishes3});
		groups.Add (InterfaceItems.Stage8_Fishes3, new InterfaceItems[]{InterfaceItems.Stage8_Fishes1, InterfaceItems.Stage8_Fishes2, InterfaceItems.Stage8_Fishes3});
	}

	void OnStartGameStateHUD(GameStatesManager.States state)
	{
		// Run as a coroutine so the start can wait for a running substitution to end.
		StartCoroutine (SubstituteItemsForState(state));
	}

	/// <summary>
	/// Set by SubstituteItems and cleared once the new items have faded in, or at once when there
	/// are none to show.
	/// </summary>
	private bool isSubstituting = false;

	// и уничтожить/создать новые элементы (с разными задержками)
	IEnumerator SubstituteItemsForState(GameStatesManager.States state)
	{
		// Polls every 0.1 s until SubstituteFadedItems clears the flag, so a finish and a start that
		// come together do not mix item lists.
		while (isSubstituting)
		{
			yield return new WaitForSeconds (0.1f);
		}

		// Each case creates the items for a state with their starting counters: for example, 21
		// for the berries, and 0 for the minigame items. A state with no case creates nothing. No
		// old items are passed, so the new ones are placed at the fixed anchor in
		// SubstituteFadedItems.
		switch (state)
		{
		case GameStatesManager.States.Stage1_Berries:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage1_Berries, 21) });
			break;

		case GameStatesManager.States.Stage2_Socks:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage2_Sock, 6) });
			break;

		case GameStatesManager.States.Stage2_10DiffMinigame:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage2_10Differences, 0) });
			break;

		case GameStatesManager.States.Stage2_EggsAndBushes:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage2_Egg, 10), CreateInterfaceItem(InterfaceItems.Stage2_Bush, 4) });
			break;

		case GameStatesManager.States.Stage2_PuzzleMinigame:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage2_Puzzle, 0) });
			break;

		case GameStatesManager.States.Stage4_StonesCollection:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage4_Kamen, 24) });
			break;

		case GameStatesManager.States.Stage4_ManikinsMinigame:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage4_Chelovechek, 0) });
			break;

		case GameStatesManager.States.Stage4_Key:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage4_Kluch, 1) });
			break;

		case GameStatesManager.States.Stage4_OpenDoor:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage4_Kluch, 0) });
			break;

		case GameStatesManager.States.Stage4_BerriesCollection:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage4_RedBerry, 6), CreateInterfaceItem(InterfaceItems.Stage4_BlueBerry, 5), CreateInterfaceItem(InterfaceItems.Stage4_PinkBerry, 5) });
			break;

		case GameStatesManager.States.Stage4_BerriesMinigame:
			SubstituteItems (new GameObject[]{}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage4_Berries, 0) });
			break;

        case GameStatesManager.States.Stage5_PetalsCollection:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage5_Petals, 12) });
            break;

        case GameStatesManager.States.Stage5_CamomileMinigame:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage5_Camomile, 0) });
            break;

        case GameStatesManager.States.Stage5_PearlsCollection:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage5_Pearls, 17) });
            break;
            
        case GameStatesManager.States.Stage5_SnakeMinigame:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage5_Snake, 0) });
            break;

        case GameStatesManager.States.Stage6_Notes:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage6_Notes, 13) });
            break;

        case GameStatesManager.States.Stage6_MusicMinigame:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage6_Music, 0) });
            break;

        case GameStatesManager.States.Stage6_Kusochek:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage6_Kusochek, 15) });
            break;

        case GameStatesManager.States.Stage6_PuzzleMinigame:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage6_Puzzle, 0) });
            break;

        case GameStatesManager.States.Stage7_BugsCollection:
            SubstituteItems(new GameObject[] { }, new GameObject[] { 
                CreateInterfaceItem(InterfaceItems.Stage7_Bugs, 11),
                CreateInterfaceItem(InterfaceItems.Stage7_Snails, 12)
            });
            break;

        case GameStatesManager.States.Stage7_BugsVsSnailsMinigame:
            SubstituteItems (new GameObject[] {}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage7_BugsVsSnails, 0) });
            break;

        case GameStatesManager.States.Stage7_DropsCollection:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage7_Drops, 8) });
            break;

        case GameStatesManager.States.Stage7_WebWaterMinigame:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage7_WebWater, 0) });
            break;

        case GameStatesManager.States.Stage8_CheeseCollection:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage8_Cheese, 13) });
            break;

        case GameStatesManager.States.Stage8_FoxMinigame:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage8_FoxAndCheese, 0) });
            break;

        case GameStatesManager.States.Stage8_FishesCollection:
            SubstituteItems(new GameObject[] { }, new GameObject[] { 
                CreateInterfaceItem(InterfaceItems.Stage8_Fishes1, 7), 
                CreateInterfaceItem(InterfaceItems.Stage8_Fishes2, 8), 
                CreateInterfaceItem(InterfaceItems.Stage8_Fishes3, 7) });
            break;

        case GameStatesManager.States.Stage8_Match3Minigame:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage8_Match3, 0) });
            break;

        case GameStatesManager.States.Stage9_WormsCollection:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage9_Worms, 7) });
            break;

        case GameStatesManager.States.Stage9_ChestMinigame:
            SubstituteItems (new GameObject[] {}, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage9_Chest, 0) });
            break;

        case GameStatesManager.States.Stage9_SparesCollection:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage9_Spares, 1) });
            break;

        case GameStatesManager.States.Stage9_AirplaneMinigame:
            SubstituteItems(new GameObject[] { }, new GameObject[] { CreateInterfaceItem(InterfaceItems.Stage9_Pussle, 0) });
            break;
		}
	}

	void OnFinishGameStateHUD(GameStatesManager.States state)
	{
		// ToArray takes a snapshot, so SubstituteFadedItems can remove these items from _items
		// while looping over the copy. If _items is empty, the substitution finishes at once with
		// nothing to fade.
		SubstituteItems (_items.ToArray (), new GameObject[] {});
	}
	
	void Start () 
	{
		// All four quads are switched on whenever the HUD starts, whatever the stage.
		quad1.SetActive(true);
		quad2.SetActive(true);
		quad3.SetActive(true);
		quad4.SetActive(true);
		
        // The hint markers start fully transparent and become visible only through ShowHint.
        hintDownLeft.GetComponent<SpriteController>().Alpha = 0;
        hintDownRight.GetComponent<SpriteController>().Alpha = 0;
        hintUpLeft.GetComponent<SpriteController>().Alpha = 0;
        hintUpRight.GetComponent<SpriteController>().Alpha = 0;

		// The item container stays as it is on the main menu stage and is switched on on every
		// other stage.
		if (Singleton<SpritesManager>.Instance.stageName != "mainmenu")
		{
			elements.SetActive(true);
		}

		// Must exist before any state callback reaches OnFinishGameStateHUD or SubstituteFadedItems.
		_items = new List<GameObject>();
		// Both handlers check their event for null, so a press with no subscriber does nothing.
		transform.ChildWithName ("hint button").GetComponent<ButtonController> ().OnClick = (sender) => {if (OnHintClicked != null) OnHintClicked();}; // вызов подсказки
		transform.ChildWithName ("pause button").GetComponent<ButtonController> ().OnClick = (sender) => {if (OnPauseClicked != null) OnPauseClicked();}; // вызов паузы
	}

	/// <summary>
	/// Returns false as soon as any item in the type's group has a counter above 0. For example,
	/// with red 0, blue 2 and pink 0, the Stage4 berries are not complete. A type outside any group
	/// returns true without its own counter being read. The method relies on every group member
	/// being among the current items.
	/// </summary>
	public bool IsStateComplete(InterfaceItems interfaceItemType)
	{
        bool isComplete = true;

		if (groups.ContainsKey(interfaceItemType))
		{
			InterfaceItems[] group = groups[interfaceItemType];
			foreach (InterfaceItems type in group)
			{
				GameObject item = InterfaceItemByType(type);
				InterfaceItemController controller = item.GetComponent<InterfaceItemController>();
				if (controller.Counter > 0) 
				{
					isComplete = false;
					break;
				}
			}	
		}

		return isComplete;
	}

	public void GideInterfaceItems()
	{

	}

	/// <summary>
	/// Builds an item that is not yet in _items and not yet positioned; SubstituteItems must be
	/// given it for it to appear.
	/// </summary>
	public GameObject CreateInterfaceItem(InterfaceItems interfaceItemType, int counter)
	{
		// Starts at Alpha 0 so the item stays invisible until SubstituteFadedItems fades it in.
		GameObject item = (GameObject)GameObject.Instantiate(Resources.Load ("HUD/Prefabs/InterfaceItem"));
        item.GetComponent<SpriteController>().Alpha = 0;
		item.name = interfaceItemNames[interfaceItemType]; // согласно требованию художника
	
		// The click handler sits on the "image" child, which is why ItemClicked walks up to the
		// parent.
		Transform imageTransform = item.transform.ChildWithName("image");
		imageTransform.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.GetSprite("hud", item.name);
		imageTransform.GetComponent<SpriteController>().withoutHD = true;

		imageTransform.GetComponent<ButtonController>().OnClick = ItemClicked;

		item.GetComponent<InterfaceItemController>().OnChanged = ItemChanged;

		// Setting Counter after OnChanged is wired means any change notification that setting
		// raises already reaches this HUD.
		InterfaceItemController controller = item.GetComponent<InterfaceItemController>();
		controller.interfaceItemType = interfaceItemType;
		controller.Counter = counter;

		return item;
	}

	// обработчик нажатия элемента интерфейса
	void ItemClicked(GameObject item)
	{
		if (OnClicked != null)
		{
			// The clicked object is the "image" child, so its parent holds the
			// InterfaceItemController.
			GameObject interfaceItem = item.transform.parent.gameObject;
			InterfaceItemController ctrl = interfaceItem.GetComponent<InterfaceItemController>();
            OnClicked(ctrl.interfaceItemType, ctrl.Counter);
		}
	}

	void ItemChanged(InterfaceItems interfaceItemType, int counter)
	{
		if (OnChanged != null)
		{
			OnChanged(interfaceItemType, counter);
		}
	}

	// подменить элементы одни на другие
	public void SubstituteItems(GameObject[] oldItems, GameObject[] newItems)
	{
		// Raised first, so a start arriving while items fade waits in SubstituteItemsForState.
		isSubstituting = true;

		int oldItemsCounter = 0;
		
		if (oldItems.Length == 0)
		{
			SubstituteFadedItems(oldItems, newItems);
		}
		else
		{
			for (int i = 0; i < oldItems.Length; ++i)
			{
				GameObject oldItem = oldItems[i];

				// Each old item fades to Alpha 0 over 0.5 s. The closures share oldItemsCounter,
				// so only the last tween to finish moves on. For example, with three items, the
				// third completion makes the counter 3, which equals the length.
				HOTween.To (oldItem.transform.GetComponent<SpriteController>(), 0.5f,
				            new TweenParms().
				            Prop ("Alpha", 0).
				            OnComplete (() => 
				            {
					oldItemsCounter++;
					
					if (oldItemsCounter == oldItems.Length)
					{
						SubstituteFadedItems(oldItems, newItems);
					}
				}));
			}
		}
		
	}

	private void SubstituteFadedItems(GameObject[] oldItems, GameObject[] newItems)
	{

		// Unity's implicit bool makes this false for a null or destroyed object. Without an old
		// item, new items start from the fixed anchor.
		GameObject firstOldElement = oldItems.Length == 0 ? null : oldItems[0];
		float firstX, firstY;
		if (firstOldElement)
		{
			firstX = firstOldElement.transform.position.x;
			firstY = firstOldElement.transform.position.y;
		}
		else
		{
            firstX =  9.74f;  
            firstY =  5.88f; 
		}


		{
			for (int i = 0; i < oldItems.Length; ++i)
			{
				// Removes the item itself: the next state's items may have been added meanwhile.
				_items.Remove (oldItems[i]);
				// Old items are destroyed only after their fade-out has finished.
				GameObject.Destroy (oldItems[i]);
			}
		}
		
		for (int i = 0; i < newItems.Length; ++i)
		{
			GameObject newItem = newItems[i];
			{
				// Each new item sits 0.71 units below the one before it. From the anchor y 5.88,
				// items 0, 1 and 2 land at 5.88, 5.17 and 4.46.
				newItem.transform.position = new Vector3(firstX, firstY - 71 * i / 100f, 0);
				_items.Add(newItem);
				
				// The parent is set after the world position, and Unity's parent setter keeps
				// world position, so the placement holds.
				newItem.transform.parent = elements.transform;
			}
		}







		// теперь элементы появляются

		if (newItems.Length == 0)
		{
			isSubstituting = false;
			return;
		}
		
		int newItemsCounter = 0;
		
		// As with the fade-out, a shared counter lets only the last 0.5 s fade-in clear
		// isSubstituting.
		for (int i = 0; i < newItems.Length; ++i)
		{
			GameObject newItem = newItems[i];
			
			// Resets Alpha to 0 so the fade always starts from invisible.
			newItem.transform.GetComponent<SpriteController>().Alpha = 0;
			
			HOTween.To (newItem.transform.GetComponent<SpriteController>(), 0.5f,
			            new TweenParms().
			            Prop ("Alpha", 1).
			            OnComplete (() => 
			            {
				newItemsCounter++;
				
				if (newItemsCounter == newItems.Length)
				{
					isSubstituting = false;
				}
			}));
		}
	}

	/// <summary>
	/// Matches by GameObject name, so the first item carrying the type's name wins; returns null
	/// when no current item has it.
	/// </summary>
	public GameObject InterfaceItemByType(InterfaceItems itemType)
	{
		for (int i = 0; i < _items.Count; ++i)
		{
			GameObject item = _items[i];
			if (item.name == interfaceItemNames[itemType])
			{
				return item;
			}
		}

		return null;
	}

	/// <summary>
	/// Only deactivates the items; they stay in _items, so lookups and ShowInterfaceItems still
	/// find them.
	/// </summary>
	public void HideInterfaceItems()
	{
		for (int i = 0; i < _items.Count; ++i)
		{
			GameObject item = _items[i];
			item.SetActive(false);
		}
	}

	public void ShowInterfaceItems()
	{
		for (int i = 0; i < _items.Count; ++i)
		{
			GameObject item = _items[i];
			item.SetActive(true);
		}
	}

	// показать тень у подсказки на hintedItem
    public void ShowHint(GameObject hintedItem)
	{
		// A second call while a hint is shown is ignored until HideHint clears currentHint.
		if (currentHint != null) 
		{
			Debug.Log ("currentHint != null");
			return;
		}
		
		Sprite sprite = hintedItem.GetComponent<SpriteRenderer>().sprite;
		Vector3 diff = Vector3.zero;
		if (sprite != null)
		{
            // Moves from the sprite's pivot to its centre in world units. For example, a 200×100
            // px sprite with its pivot at (0,0) and 100 pixels per unit gives diff (1, 0.5).
            diff = new Vector3(sprite.rect.width / 2 - sprite.pivot.x, sprite.rect.height / 2 - sprite.pivot.y, 0) / sprite.pixelsPerUnit;
		}

        // последовательность осей здесь не важна - от неё зависит только вид подсказки
        Vector3 pos = hintedItem.transform.position + diff;
		// The centre is compared against x 5.12 and y 3.84 to pick one of four markers. For
		// example, a centre at (6, 2) picks hintDownRight.
		if (pos.x < 5.12f)
		{
			if (pos.y < 3.84f)
			{
				currentHint = hintDownLeft;
			}
			else
			{
				currentHint = hintUpLeft;
			}
		}
		else
		{
			if (pos.y < 3.84f)
			{
				currentHint = hintDownRight;
			}
			else
			{
				currentHint = hintUpRight;
			}
        }

        // The chosen marker is moved onto the item's centre before it fades in over 0.5 s.
        currentHint.transform.position = pos;
        
		HOTween.To (currentHint.GetComponent<SpriteController>(), 0.5f, new TweenParms().Prop ("Alpha", 1));
		currentHint.GetComponent<Animator>().SetBool ("active", true);
	}

	// скрыть тень у подсказки
	public void HideHint()
	{
		if (currentHint != null)
		{
			// Started by name, so it can be stopped by the same string.
			StartCoroutine ("StopHint");
		}
	}

	IEnumerator StopHint()
	{
		// currentHint is cleared at once, so ShowHint can show a new hint before the fade-out
		// ends.
		GameObject hint = currentHint;
		currentHint = null;

		HOTween.To (hint.GetComponent<SpriteController>(), 0.5f, new TweenParms().Prop ("Alpha", 0));
		// Waits longer than the 0.5 s fade so the animator stops only after the hint is invisible,
		// unless ShowHint has shown the same hint again meanwhile.
		yield return new WaitForSeconds (1);
		if (hint != currentHint) hint.GetComponent<Animator>().SetBool ("active", false);
		
		// Runs after every hide, whether or not the animator was stopped.
		hintProgress.SetActive(true);
	}
}
