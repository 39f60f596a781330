/*
 * Runs the ptic-and-pear puzzle, with progress stored in three Persistent flags: PticStanding,
 * PearIs and PearFell, each set to "YES". Clicking the peeking trigger walks the ptic out and sets
 * PticStanding. Clicking the standing trigger then waters the tree, fades in ten flowers and the
 * pear, and sets PearIs. Clicking the pear plays its fall, after which AfterPearFall swaps in the
 * broken pear and sets PearFell. Start rebuilds the scene from these flags, and UpdateClicks
 * re-wires the triggers after each step so that at most one trigger responds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class Ptic : MonoBehaviour {

    public GameObject peekingOutTrigger;
    public GameObject standingTrigger;
    public GameObject ptic;
    public GameObject flower1;
    public GameObject flower2;
    public GameObject flower3;
    public GameObject flower4;
    public GameObject flower5;
    public GameObject flower6;
    public GameObject flower7;
    public GameObject flower8;
    public GameObject flower9;
    public GameObject flower10;
    public GameObject pear;
    public GameObject breakedPear;
    public GameObject wateringCan;
    public GameObject drops;

    private Animator pticAnimator;

	// Use this for initialization
	void Start () {
        pticAnimator = ptic.GetComponent<Animator>();

        UpdateClicks();

        pear.GetComponent<ClickController>().OnClick = PearFallClickAction;

        // Until the pear has grown, the flowers start invisible; once PearIs is set, they keep the
        // alpha the scene gives them.
        if (Persistent.Get("PearIs") != "YES") {
            flower1.GetComponent<SpriteController>().Alpha = 0;
            flower2.GetComponent<SpriteController>().Alpha = 0;
            flower3.GetComponent<SpriteController>().Alpha = 0;
            flower4.GetComponent<SpriteController>().Alpha = 0;
            flower5.GetComponent<SpriteController>().Alpha = 0;
            flower6.GetComponent<SpriteController>().Alpha = 0;
            flower7.GetComponent<SpriteController>().Alpha = 0;
            flower8.GetComponent<SpriteController>().Alpha = 0;
            flower9.GetComponent<SpriteController>().Alpha = 0;
            flower10.GetComponent<SpriteController>().Alpha = 0;
        }

        // The pear is made opaque only once it has grown; otherwise its scene alpha is left as it
        // is.
        if (Persistent.Get("PearIs") == "YES") {
            pear.GetComponent<SpriteController>().Alpha = 1;
        }

        // A fallen pear is restored directly as the broken one, without replaying the break
        // animation.
        if (Persistent.Get("PearFell") == "YES") {
            pear.SetActive(false);
            breakedPear.SetActive(true);
        }

        // The standing pose is restored only up to the fox mini-game's state.
        if (Persistent.Get("PticStanding") == "YES" && Singleton<GameStatesManager>.Instance.currentState <= GameStatesManager.States.Stage8_FoxMinigame) {            
            pticAnimator.Play("ptic_zelenyi_stoit");
        }

    }

    void UpdateClicks() {
        // Both handlers are cleared first so that, whatever the flags say, at most one trigger
        // ends up wired.
        peekingOutTrigger.GetComponent<ClickController>().OnClick = null;
        standingTrigger.GetComponent<ClickController>().OnClick = null;

        if (Persistent.Get("PticStanding") != "YES") {
            peekingOutTrigger.GetComponent<ClickController>().OnClick = PeekingOutTriggerClickAction;
        } else {
            // Once the ptic is standing, the standing trigger answers only until the pear has
            // grown; after that neither trigger responds.
            if (Persistent.Get("PearIs") != "YES") {
                standingTrigger.GetComponent<ClickController>().OnClick = StandingTriggerClickAction;
            }
        }
    }

    void PeekingOutTriggerClickAction(GameObject sender, Vector2 point) {
        // The handler is unhooked at once so that repeated clicks during the walk cannot start the
        // coroutine again.
        peekingOutTrigger.GetComponent<ClickController>().OnClick = null;

        StartCoroutine("Walk");
    }

    IEnumerator Walk() {
        pticAnimator.SetBool("walking", true);

        yield return new WaitForSeconds(4);

        // The flag is saved only after four seconds of walking. Leaving the scene earlier leaves
        // it unset, so the peeking trigger is wired again on the next visit.
        Persistent.Set("PticStanding", "YES");
        UpdateClicks();
    }

    void StandingTriggerClickAction(GameObject sender, Vector2 point) {
        if (Persistent.Get("PticStanding") == "YES" && Persistent.Get("PearFell") != "YES") {
            standingTrigger.GetComponent<ClickController>().OnClick = null;

            StartCoroutine("PourOnTree");
        }
    }


    IEnumerator PourOnTree() {
        wateringCan.SetActive(true);
        drops.SetActive(true);
        // The drops grow from zero to full scale over half a second and are hidden after two
        // seconds.
        drops.transform.localScale = Vector3.zero;
        ((SoundManager8)Singleton<SceneManager>.Instance.GetSoundManager()).MakeWateringCanSound();
        HOTween.To(drops.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)));

        yield return new WaitForSeconds(2);
        drops.SetActive(false);

        yield return new WaitForSeconds(1);
        // Each flower starts fading 0.3 seconds after the previous one, and the can is removed
        // after the fifth. The pear follows 0.3 seconds after the tenth flower.
        HOTween.To(flower1.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));
        
        yield return new WaitForSeconds(0.3f);
        HOTween.To(flower2.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));
        
        yield return new WaitForSeconds(0.3f);
        HOTween.To(flower3.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));
        
        yield return new WaitForSeconds(0.3f);
        HOTween.To(flower4.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));
        
        yield return new WaitForSeconds(0.3f);
        HOTween.To(flower5.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));

        wateringCan.SetActive(false);

        yield return new WaitForSeconds(0.3f);
        HOTween.To(flower6.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));
        
        yield return new WaitForSeconds(0.3f);
        HOTween.To(flower7.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));
        
        yield return new WaitForSeconds(0.3f);
        HOTween.To(flower8.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));
        
        yield return new WaitForSeconds(0.3f);
        HOTween.To(flower9.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));
        
        yield return new WaitForSeconds(0.3f);
        HOTween.To(flower10.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));


        yield return new WaitForSeconds(0.3f);
        HOTween.To(pear.GetComponent<SpriteController>(), 0.3f, new TweenParms().Prop("Alpha", 1));

        yield return new WaitForSeconds(1.5f);
        // PearIs is saved 1.5 seconds after the pear starts fading in. The UpdateClicks call then
        // leaves both triggers unwired.
        Persistent.Set("PearIs", "YES");

        UpdateClicks();
    }


    void PearFallClickAction(GameObject sender, Vector2 point) {
        if (Persistent.Get("PearFell") != "YES") {
            // This click is not gated on PearIs. The handler is removed once pressed, and the fall
            // animation is completed by AfterPearFall, which PearFall forwards.
            pear.GetComponent<ClickController>().OnClick = null;

            pear.GetComponent<Animator>().SetBool("fall", true);
        }
    }

    public void AfterPearFall() {
        // The broken pear replaces the whole one and plays its break before PearFell is saved, so
        // later visits to Start restore the broken pear directly.
        pear.SetActive(false);
        breakedPear.SetActive(true);
        breakedPear.GetComponent<Animator>().SetBool("break", true);
        ((SoundManager8)Singleton<SceneManager>.Instance.GetSoundManager()).MakePearFallSound();
        Persistent.Set("PearFell", "YES");
    }
}
