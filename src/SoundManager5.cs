/*
 * Adds window and camomile clips to the base sound manager, each played through the inherited
 * MakeSound.
 */
using UnityEngine;

public class SoundManager5 : SoundManager {

	public AudioClip window;
	public AudioClip camomile;

	public override void Start() {
		base.Start();
	}

    public void MakeWindowSound() {
        MakeSound(window);
    }

    public void MakeCamomileSound() {
        MakeSound(camomile);
    }
}
