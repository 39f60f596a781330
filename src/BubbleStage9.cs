/*
 * Shows a bubble that, after an initial delay, loops: it fades in while its path tween restarts,
 * stays two seconds, fades out and waits four seconds, so each cycle lasts about six seconds. A
 * click hides it at once and plays the bubble sound, but the loop keeps running and fades it in
 * again on the next cycle.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;
using DorveLix;

public class BubbleStage9 : MonoBehaviour {

    private DorveLixTween tween;
    private SpriteController spriteController;
    public float delay;

	// Use this for initialization
    void Start () {
        tween = GetComponent<DorveLixTween>();
        spriteController = GetComponent<SpriteController>();
        // The bubble starts invisible so nothing shows during the initial delay.
        spriteController.Alpha = 0;
        GetComponent<ClickController>().OnClick = ClickAction;

        StartCoroutine(Animations());
	}

    IEnumerator Animations()
    {
        yield return new WaitForSeconds(delay);

        while (true)
        {
            HOTween.To(spriteController, 0.3f, new TweenParms().Prop("Alpha", 1));
            tween.path.Reset();
            tween.Go(true);

            yield return new WaitForSeconds(2f);

            HOTween.To(spriteController, 0.3f, new TweenParms().Prop("Alpha", 0));

            yield return new WaitForSeconds(4f);
        }

    }

    public void ClickAction(GameObject sender, Vector2 point)
    {
        spriteController.Alpha = 0;
        ((SoundManager9)Singleton<SceneManager>.Instance.GetSoundManager()).MakeBubbleSound();
    }
}
