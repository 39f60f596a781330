/*
 * Plays the closing sequence once Play is called. The characters and kucha are hidden and the
 * airship is shown. Three seconds later, a one-second fade to opaque covers the switch to
 * screen10. The fade is then reversed, the game state advanced and hints turned off, and the ok
 * sound plays three times, 1.5 seconds apart.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;
using DorveLix;

public class FinishAnimation : MonoBehaviour {

    public GameObject kucha;
    public GameObject airship;
    public GameObject screen10;
    public GameObject fade;
    public GameObject girl;
    public GameObject boy;
    public GameObject dog;

	// Use this for initialization
	void Start () {
        // Both stay hidden until the sequence turns them on.
        airship.SetActive(false);
        screen10.SetActive(false);
	}

    public void Play()
    {
        StartCoroutine("StartAnimation");
    }

    IEnumerator StartAnimation()
    {
        kucha.SetActive(false);
        girl.SetActive(false);
        boy.SetActive(false);
        dog.SetActive(false);
        airship.SetActive(true);

        yield return new WaitForSeconds(3f);

        fade.SetActive(true);
        HOTween.To(fade.GetComponent<SpriteController>(), 1, new TweenParms().Prop("Alpha", 1));

        // Waiting 1.5 seconds lets the one-second fade finish before screen10 appears behind it.
        yield return new WaitForSeconds(1.5f);
        screen10.SetActive(true);

        HOTween.To(fade.GetComponent<SpriteController>(), 1, new TweenParms().Prop("Alpha", 0));
        Singleton<GameStatesManager>.Instance.GoToNextGameState();

        Singleton<SceneManager>.Instance.SetUseHints(false);

        Singleton<SceneManager>.Instance.GetSoundManager().MakeOkSound();
        yield return new WaitForSeconds(1.5f);
        Singleton<SceneManager>.Instance.GetSoundManager().MakeOkSound();
        yield return new WaitForSeconds(1.5f);
        Singleton<SceneManager>.Instance.GetSoundManager().MakeOkSound();
    }
}
