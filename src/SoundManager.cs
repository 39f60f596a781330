using UnityEngine;

/// <summary>
/// The scene's sounds, set by the scene; each stage's subclass adds its own.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
	public static float soundVolume = 1;

	public AudioClip ok;
	public AudioClip error;
	public AudioClip found1;
	public AudioClip found3;

	public virtual void Start()
	{
	}

	public void MakeSound(AudioClip clip)
	{
		AudioSource audioSource = GetComponent<AudioSource>();
		audioSource.volume = soundVolume;
		audioSource.clip = clip;
		audioSource.Play();
	}

	public void MakeOkSound()
	{
		MakeSound(ok);
	}

	public void MakeErrorSound()
	{
		MakeSound(error);
	}

	public void MakeFound1Sound()
	{
		MakeSound(found1);
	}

	public void MakeFound3Sound()
	{
		MakeSound(found3);
	}
}
