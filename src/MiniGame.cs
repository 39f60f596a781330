using UnityEngine;

/// <summary>
/// The script of a mini-game window. SceneManager.ShowMiniGame calls Setup the first time the
/// window opens and Init each time; MinigameCloseButton calls OnClose.
/// </summary>
public class MiniGame : MonoBehaviour
{
	public GameObject closeButton;

	public virtual void Setup()
	{
	}

	public virtual void Init()
	{
	}

	public virtual void OnClose()
	{
	}
}
