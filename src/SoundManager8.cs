/*
 * Adds this stage's clips to the base SoundManager; each Make method passes one clip to MakeSound.
 * Ptic reaches them by casting the scene's sound manager to this type.
 */
using UnityEngine;

public class SoundManager8 : SoundManager {
    public AudioClip chiken;
    public AudioClip wateringCan;
    public AudioClip pearFall;
    public AudioClip ice;
    public AudioClip bubble;

	// Use this for initialization
	public override void Start () {
        base.Start ();
	}

    public void MakeChikenSound() {
        MakeSound(chiken);
    }
    public void MakeWateringCanSound() {
        MakeSound(wateringCan);
    }
    public void MakePearFallSound() {
        MakeSound(pearFall);
    }
    public void MakeIceSound() {
        MakeSound(ice);
    }
    public void MakeBubbleSound() {
        MakeSound(bubble);
    }
}
