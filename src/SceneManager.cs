using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One in each stage scene: its mini-game and cache windows, its HUD and sounds, the hints, and
/// the way on to the next stage or back to the main menu.
/// </summary>
public class SceneManager : Singleton<SceneManager>
{
	public GameObject game1;
	public GameObject game2;
	public GameObject cache1;
	public GameObject cache2;
	public HUD hud;

	private bool useHints;
	private GameObject hintedCache1;
	private GameObject hintedCache2;
	private List<GameObject> setUpWindows = new List<GameObject>();

	void Start()
	{
		StartCoroutine(ShowStateItems());
	}

	// the HUD has run its Start by the next frame; a replayed stage is given its items by its handler
	IEnumerator ShowStateItems()
	{
		yield return null;
		if (Persistent.SaveActive)
		{
			GameStatesManager gameStatesManager = Singleton<GameStatesManager>.Instance;
			gameStatesManager.OnStartGameStateHUD(gameStatesManager.currentState);
		}
	}

	public void ShowMiniGame(GameObject window)
	{
		hud.HideHint();
		hud.HideInterfaceItems();
		window.SetActive(true);

		MiniGame miniGame = window.GetComponent<MiniGame>();
		if (miniGame != null)
		{
			if (!setUpWindows.Contains(window))
			{
				setUpWindows.Add(window);
				miniGame.Setup();
			}
			miniGame.Init();
		}
	}

	public void HideMiniGame(GameObject window)
	{
		window.SetActive(false);
		hud.ShowInterfaceItems();
	}

	public SoundManager GetSoundManager()
	{
		return FindObjectOfType<SoundManager>();
	}

	public bool IsMobile()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public bool GetUseHints()
	{
		return useHints;
	}

	public void SetUseHints(bool use)
	{
		useHints = use;
	}

	public void AddHintedCache1(GameObject hinted)
	{
		hintedCache1 = hinted;
	}

	public void AddHintedCache2(GameObject hinted)
	{
		hintedCache2 = hinted;
	}

	/// <summary>
	/// An item of the current state still to be collected in the scene itself; else, where the
	/// state's remaining items lie in a cache window, the object that opens it; else null.
	/// </summary>
	public GameObject GetHintedItem()
	{
		foreach (CollectedItemWithPivot item in FindObjectsOfType<CollectedItemWithPivot>())
		{
			if (IsToCollect(item))
			{
				return item.gameObject;
			}
		}
		if (HoldsItemToCollect(cache1))
		{
			return hintedCache1;
		}
		if (HoldsItemToCollect(cache2))
		{
			return hintedCache2;
		}
		return null;
	}

	private bool IsToCollect(CollectedItemWithPivot item)
	{
		GameObject interfaceItem = hud.InterfaceItemByType(item.interfaceItemType);
		return interfaceItem != null && interfaceItem.GetComponent<InterfaceItemController>().Counter > 0;
	}

	private bool HoldsItemToCollect(GameObject cache)
	{
		if (cache != null)
		{
			foreach (CollectedItemWithPivot item in cache.GetComponentsInChildren<CollectedItemWithPivot>(true))
			{
				if (IsToCollect(item))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Stage5 goes on to Stage6, and so on, with the next stage's bundles.
	/// </summary>
	public void GoToNextStage()
	{
		string nextStage = "Stage" + (int.Parse(Application.loadedLevelName.Substring("Stage".Length)) + 1);
		AssetManager.Instance.LoadScene(nextStage);
		Application.LoadLevel(nextStage);
	}

	public void BackToMainMenu()
	{
		Persistent.SaveActive = true;
		AssetManager.Instance.LoadScene("mainmenu");
		Application.LoadLevel("mainmenu");
	}
}
