/*
 * Stage sound manager that adds a bubble clip played through the base class's MakeSound.
 */
using UnityEngine;

public class SoundManager9 : SoundManager
{
    public AudioClip bubble;

    public override void Start()
    {
        base.Start();
    }

    public void MakeBubbleSound()
    {
        MakeSound(bubble);
    }
}
