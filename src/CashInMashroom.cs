/*
 * Shows the waterless background only while the game state is before Stage7_2_Fetched.
 */
using UnityEngine;

public class CashInMashroom : MiniGame
{
	public GameObject BackgroundWithoutWater;

	public override void Init()
	{
		BackgroundWithoutWater.SetActive(Singleton<GameStatesManager>.Instance.currentState < GameStatesManager.States.Stage7_2_Fetched);
	}
}
