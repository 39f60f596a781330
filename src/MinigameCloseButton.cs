using UnityEngine;
using System.Collections;

/* Minigame'lerin kapatma ve çözüm tuşlarını yöneten class.
 * Minigame'leri kapatırken minigame'in OnClose'u çağrılır.
 * */

public class MinigameCloseButton : MonoBehaviour 
{

	public GameObject miniGame;
	public GameObject closeButton;
	public GameObject completeButton;

	// Use this for initialization
	void Start () 
	{
		// Both buttons are found by child name and replace any inspector values, so these names
		// must match the prefab.
		closeButton = transform.FindChild ("close button").gameObject;
		closeButton.GetComponent<ButtonController>().OnClick = CloseAction;
		
		completeButton = transform.FindChild ("complete button").gameObject;
		completeButton.GetComponent<ButtonController>().OnClick = CloseAction;

		completeButton.SetActive (false);
	}
	
	/// <summary>
	/// Both buttons call this. The minigame's OnClose runs before it is hidden; a minigame without
	/// a MiniGame component is only hidden.
	/// </summary>
	void CloseAction(GameObject sender)
	{
		MiniGame mp = miniGame.GetComponent<MiniGame>();
		if(mp != null) mp.OnClose();
		
		Singleton<SceneManager>.Instance.HideMiniGame(miniGame);
	}

	public void ShowCompleteButton()
	{
			StartCoroutine(WinEffect());
			Singleton<SceneManager>.Instance.GetSoundManager().MakeOkSound();
			closeButton.SetActive(false);
			completeButton.SetActive(true);

	}

	IEnumerator WinEffect()
	{
		GameObject winEffect = (GameObject)Instantiate(Resources.Load("HUD/Prefabs/win effect"));
		winEffect.transform.parent = transform;
		// Places the effect slightly right of and below the complete button. It is destroyed
		// after two seconds.
		winEffect.transform.position = completeButton.transform.position + new Vector3(.25f,-.2f);
		winEffect.GetComponent<ParticleSystem>().Play();

		yield return new WaitForSeconds(2);
		Destroy(winEffect);

	}


}
