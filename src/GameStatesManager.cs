using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's progress: the current state, saved at each step and read back when the game starts.
/// Kept across scene loads.
/// </summary>
public class GameStatesManager : Singleton<GameStatesManager>
{
	/// <summary>
	/// In play order: stage * 1000 + step * 100. Finished, Stage5_4_Lifted, Stage7_2_Fetched and
	/// Stage9_StartPart2 mark a point in this order and take the value of the state there.
	/// </summary>
	public enum States
	{
		Stage1_Berries = 1100,

		Stage2_Socks = 2100,
		Stage2_10DiffMinigame = 2200,
		Stage2_EggsAndBushes = 2300,
		Stage2_PuzzleMinigame = 2400,

		Stage4_StonesCollection = 4100,
		Stage4_ManikinsMinigame = 4200,
		Stage4_Key = 4300,
		Stage4_OpenDoor = 4400,
		Stage4_BerriesCollection = 4500,
		Stage4_BerriesMinigame = 4600,

		Stage5_PetalsCollection = 5100,
		Stage5_CamomileMinigame = 5200,
		Stage5_PearlsCollection = 5300,
		Stage5_SnakeMinigame = 5400,
		Stage5_FinalCutScene = 5500,
		Finished = Stage5_FinalCutScene,

		Stage6_Notes = 6100,
		Stage6_MusicMinigame = 6200,
		Stage6_Kusochek = 6300,
		Stage6_PuzzleMinigame = 6400,
		Stage6_FinalCutScene = 6500,
		Stage5_4_Lifted = Stage6_FinalCutScene,

		Stage7_DropsCollection = 7100,
		Stage7_WebWaterMinigame = 7200,
		Stage7_BugsCollection = 7300,
		Stage7_2_Fetched = Stage7_BugsCollection,
		Stage7_BugsVsSnailsMinigame = 7400,
		Stage7_FinalCutScene = 7500,

		Stage8_CheeseCollection = 8100,
		Stage8_FoxMinigame = 8200,
		Stage8_FishesCollection = 8300,
		Stage8_Match3Minigame = 8400,
		Stage8_BigBird = 8500,
		Stage8_FinalCutScene = 8600,

		Stage9_WormsCollection = 9100,
		Stage9_ChestMinigame = 9200,
		Stage9_SparesCollection = 9300,
		Stage9_StartPart2 = Stage9_SparesCollection,
		Stage9_AirplaneMinigame = 9400,
		Stage9_CloseCutScene = 9500,
		Stage9_FinalCutScene = 9600,
	}

	private const string savedStateKey = "GameState";

	public delegate void GameStateAction(States state);
	public GameStateAction OnStartGameStateHUD;
	public GameStateAction OnFinishGameStateHUD;

	public States currentState;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		string savedState = Persistent.Get(savedStateKey);
		currentState = savedState == string.Empty ? States.Stage1_Berries : (States)int.Parse(savedState);
	}

	public States GetCurrentGameState()
	{
		return currentState;
	}

	/// <summary>
	/// Nothing while a finished stage is replayed; the last state has no next one.
	/// </summary>
	public void GoToNextGameState()
	{
		if (!Persistent.SaveActive)
		{
			return;
		}
		States[] later = ((States[])Enum.GetValues(typeof(States))).Where(state => state > currentState).OrderBy(state => state).ToArray();
		if (later.Length == 0)
		{
			return;
		}

		if (OnFinishGameStateHUD != null)
		{
			OnFinishGameStateHUD(currentState);
		}
		currentState = later[0];
		Persistent.Set(savedStateKey, ((int)currentState).ToString());
		if (OnStartGameStateHUD != null)
		{
			OnStartGameStateHUD(currentState);
		}
		CheckHintsUsage();
	}

	/// <summary>
	/// Hints are in use while the scene has something to hint.
	/// </summary>
	public void CheckHintsUsage()
	{
		SceneManager sceneManager = Singleton<SceneManager>.Instance;
		sceneManager.StartCoroutine(CheckHintsUsageWhenShown(sceneManager));
	}

	// the HUD shows a new state's items after it has faded the old ones out and the new ones in
	IEnumerator CheckHintsUsageWhenShown(SceneManager sceneManager)
	{
		yield return new WaitForSeconds(1);
		sceneManager.SetUseHints(sceneManager.GetHintedItem() != null);
	}
}
