/*
 * Adds two clips to the base sound manager, each played through MakeSound.
 */
using UnityEngine;

public class SoundManager7 : SoundManager {
	public AudioClip juk;
	public AudioClip drop;

	public override void Start()
	{
		base.Start();
	}
	
	public void MakeJukSound()
	{
		MakeSound(juk);
	}
	
	public void MakeDropSound()
	{
		MakeSound(drop);
	}
}
