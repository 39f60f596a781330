/*
 * Animates a worm that opens a flower, once. On first visit, Start sets the worm head's tween
 * bouncing between two path points and waits for a click. The click speeds the tween up and starts
 * a timed sequence: door, light, pearl and flower crossfade, then the receptionist's profile and
 * face. After that sequence the "flowerOpened" flag is saved and the reception shell opens the
 * second cache. When the flag is already set, Start skips straight to that finished layout.
 */
using System.Collections;
using UnityEngine;
using DorveLix;
using Holoville.HOTween;

[RequireComponent(typeof(DorveLixTween))]
public class Worm : MonoBehaviour 
{
    private GameObject wormHead;
    private bool firstAnimation = true;
    private DorveLixTween tween;

    public GameObject door;
    public GameObject ligth;
    public GameObject flowerClosed;
    public GameObject flowerOpened;
    public GameObject profileReceptionist;
    public GameObject faceReceptionist;
    public GameObject pearl;

    private Animator faceReceptionistAnimator;

    void Start()
    {
        this.wormHead = GameObject.Find("cherv-golova");
        // The flag is written only at the end of Animations, so leaving the scene mid-sequence
        // replays it on return.
        if (Persistent.Get("flowerOpened") != string.Empty)
        {
            this.wormHead.SetActive(false);
            this.flowerClosed.SetActive(false);
            this.door.SetActive(false);
            GameObject.Find("resepshen-rakushka").GetComponent<ClickController>().OnClick = ((GameObject sender, Vector2 point) => {
                Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache2);
            });
        }
        else
        {
            // The tween used is the worm head's, not the one this object must carry.
            this.tween = this.wormHead.GetComponent<DorveLixTween>();
            this.tween.OnComplete = this.OnComplete;
            this.tween.OnPoint = this.OnPoint;

            // Initial hidden states are set here because Animations fades these objects in later.
            this.GetComponent<ClickController>().OnClick = this.ClickAction;
            this.tween.velocity = 0.3f;
            this.tween.Go(true);

            this.ligth.GetComponent<SpriteController>().Alpha = 0;
            this.flowerOpened.GetComponent<SpriteController>().Alpha = 0;
            this.pearl.SetActive(false);
        }
    }

    public void ClickAction(GameObject sender, Vector2 point)
    {
        // The sequence runs once; a second click is ignored.
        this.GetComponent<ClickController>().OnClick = null;
        // Clearing firstAnimation stops OnPoint from re-bouncing, so this faster run is the last
        // one.
        this.firstAnimation = false;
        this.tween.velocity = 3f;
        this.tween.deltaAngle = 196;
        this.tween.Go(true);

        this.StartCoroutine(Animations());
    }

    IEnumerator Animations()
    {
        yield return new WaitForSeconds(1f);

        (Singleton<SceneManager>.Instance.GetSoundManager() as SoundManager5).MakeWindowSound();
        // The sequence's waits add up to 13.5 seconds.
        this.door.SetActive(false);
        yield return new WaitForSeconds(2.5f);

        // HOTween animates the SpriteController's Alpha property, looked up by name, to 1 over one
        // second.
        HOTween.To(this.ligth.GetComponent<SpriteController>(), 1f, new TweenParms().Prop("Alpha", 1.0f));
        yield return new WaitForSeconds(1f);

        this.pearl.SetActive(true);
        HOTween.To(this.flowerClosed.GetComponent<SpriteController>(), 2f, new TweenParms().Prop("Alpha", 0));
        HOTween.To(this.flowerOpened.GetComponent<SpriteController>(), 2f, new TweenParms().Prop("Alpha", 1));
        yield return new WaitForSeconds(2f);

        this.faceReceptionist.SetActive(false);
        this.faceReceptionist.transform.ChildWithName("chel_12").GetComponent<Animator>().Play("chel_12 shakes his head");
        this.profileReceptionist.SetActive(true);
        // Records the profile's position so any movement during the seven-second wait can be added
        // to the face at the swap back.
        Vector3 delta = this.profileReceptionist.transform.position;
        yield return new WaitForSeconds(7f);

        this.faceReceptionist.SetActive(true);
        this.faceReceptionist.transform.position += this.profileReceptionist.transform.position - delta;
        this.profileReceptionist.SetActive(false);

        // The flag is saved here, so later visits take the finished branch in Start.
        Persistent.Set("flowerOpened", "YES");

        this.faceReceptionist.transform.ChildWithName("chel_12").GetComponent<Chel12>().StartAnimations();

        GameObject.Find("resepshen-rakushka").GetComponent<ClickController>().OnClick = ((GameObject sender, Vector2 point) => {
            Singleton<SceneManager>.Instance.ShowMiniGame(Singleton<SceneManager>.Instance.cache2);
        });
    }

    private void OnComplete()
    {
    }
    
    private void OnPoint(int pointIndex)
    {
        // During the idle loop, reaching point 1 restarts with deltaAngle 16 and Go(false).
        // Reaching point 0 restarts with 196 and Go(true). This keeps the head bouncing until the
        // click.
        if (this.firstAnimation)
        {
            if (pointIndex == 1)
            {
                this.tween.deltaAngle = 16;
                this.tween.Go(false);
            }
            if (pointIndex == 0)
            {
                this.tween.deltaAngle = 196;
                this.tween.Go(true);
            }
        }
    }
}
