using UnityEngine;

/// <summary>
/// The background music.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Music : Singleton<Music>
{
	public AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}
}
