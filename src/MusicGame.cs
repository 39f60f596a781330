/*
 * Runs a seven-note listen-and-repeat mini-game driven by gamePhase. While idle, the current note
 * wobbles. Clicking its substrate builds that note's instrument sequence, plays the mix and
 * animates each manikin from its start time until the mix ends. In REPEAT_SOUND the player clicks
 * manikins, and each click plays that manikin's clip and is checked in order against the sequence.
 * Once all expected clicks are made and their sounds stop, a correct order turns the note purple
 * and advances; otherwise an error sound plays and the same note is retried.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class MusicGame : MiniGame
{
	/// <summary>
	/// IDLE is the default enum value, so a new instance starts idle. UNDEFINED is set after the
	/// last note; it matches no branch in UpdateGame and no click handler, so the game stops
	/// reacting.
	/// </summary>
	public enum Phases
	{
		IDLE,
		REPEAT_SOUND,
		PLAY_FIRST_MIX,
		UNDEFINED
	}

	/// <summary>
	/// Index i of greens, purples and substrates belongs to note i + 1. Setup fills all three from
	/// named children, so Setup must run before Init walks them.
	/// </summary>
	private GameObject[] greens;
	private GameObject[] purples;
	private GameObject[] substrates;
	/// <summary>
	/// One-based number of the note being played, 1 to 7. It reaches 8 only after the seventh note
	/// is solved.
	/// </summary>
	private int note;
	/// <summary>
	/// Drives the idle wobble. Only Init resets it.
	/// </summary>
	private float timer;

	/// <summary>
	/// Seconds since the current mix started, compared against each Instrument.time.
	/// </summary>
	private float gameTimer;

	private Phases gamePhase;

	/// <summary>
	/// Holds the expected order for the current note. currentRepeatInstruments records every
	/// manikin the player clicked this round, right or wrong.
	/// </summary>
	private List<Instrument> instrumentsSequence;
	private List<SelectedInstrument> currentRepeatInstruments;

	/// <summary>
	/// Position in instrumentsSequence that the next manikin click is checked against.
	/// </summary>
	private int currentRepeatIndex;

	/// <summary>
	/// True at the start of each round and cleared by the first wrong click. Nothing sets it back
	/// until the next PlayGameForNote.
	/// </summary>
	private bool corrected;

	/// <summary>
	/// Clips are shared across notes; for example, _1_1_baraban appears in the sequences of notes
	/// 1, 2 and 6.
	/// </summary>
	public AudioClip _1_1_baraban;
	public AudioClip _1_2_piano;
	public AudioClip _1_mix;
	public AudioClip _2_1_bass;
	public AudioClip _2_2_bayan;
	public AudioClip _2_mix;
	public AudioClip _3_1_bell;
	public AudioClip _3_2_violin1;
	public AudioClip _3_3_violin2;
	public AudioClip _3_mix;
	public AudioClip _4_1_piano;
	public AudioClip _4_2_bayan;
	public AudioClip _4_3_violin1;
	public AudioClip _4_4_bell;
	public AudioClip _4_mix;
	public AudioClip _5_1_piano;
	public AudioClip _5_2_violin1;
	public AudioClip _5_3_violin2;
	public AudioClip _5_mix;
	public AudioClip _6_2_bell;
	public AudioClip _6_4_violin2;
	public AudioClip _6_mix;
	public AudioClip _7_1_bayan;
	public AudioClip _7_3_piano;
	public AudioClip _7_4_bell;
	public AudioClip _7_5_violin1;
	public AudioClip _7_mix;

	/// <summary>
	/// Mix for the current note, played on this object's own AudioSource.
	/// </summary>
	private AudioClip mix;

	public GameObject drum;
	public GameObject piano;
	public GameObject bell;
	public GameObject accordion;
	public GameObject contrabass;
	public GameObject violin1;
	public GameObject violin2;

	/// <summary>
	/// One step of a note's sequence: the clip, the manikin, and the time in seconds after the mix
	/// starts at which that manikin's animation is switched on.
	/// </summary>
	private class Instrument
	{

		public Instrument(AudioClip _clip, GameObject _go, float _time)
		{
			clip = _clip;
			go = _go;
			time = _time;
		}

		public AudioClip clip;

		public GameObject go;

		public float time;
	}

	/// <summary>
	/// One player click. isPlaying stays true until UpdateGame sees the manikin's AudioSource stop.
	/// </summary>
	private class SelectedInstrument
	{

		public AudioClip clip;

		public GameObject go;

		public bool isPlaying;
	}


	public override void Setup()
	{
		base.Setup();
		this.instrumentsSequence = new List<Instrument>();
		this.currentRepeatInstruments = new List<SelectedInstrument>();
		this.greens = new GameObject[7];
		this.greens[0] = transform.ChildWithName("nota1").gameObject;
		this.greens[1] = transform.ChildWithName("nota2").gameObject;
		this.greens[2] = transform.ChildWithName("nota3").gameObject;
		this.greens[3] = transform.ChildWithName("nota4").gameObject;
		this.greens[4] = transform.ChildWithName("nota5").gameObject;
		this.greens[5] = transform.ChildWithName("nota6").gameObject;
		this.greens[6] = transform.ChildWithName("nota7").gameObject;
		this.purples = new GameObject[7];
		this.purples[0] = transform.ChildWithName("nota1 purple").gameObject;
		this.purples[1] = transform.ChildWithName("nota2 purple").gameObject;
		this.purples[2] = transform.ChildWithName("nota3 purple").gameObject;
		this.purples[3] = transform.ChildWithName("nota4 purple").gameObject;
		this.purples[4] = transform.ChildWithName("nota5 purple").gameObject;
		this.purples[5] = transform.ChildWithName("nota6 purple").gameObject;
		this.purples[6] = transform.ChildWithName("nota7 purple").gameObject;
		this.substrates = new GameObject[7];
		this.substrates[0] = transform.ChildWithName("nota1 podlozhka").gameObject;
		this.substrates[1] = transform.ChildWithName("nota2 podlozhka").gameObject;
		this.substrates[2] = transform.ChildWithName("nota3 podlozhka").gameObject;
		this.substrates[3] = transform.ChildWithName("nota4 podlozhka").gameObject;
		this.substrates[4] = transform.ChildWithName("nota5 podlozhka").gameObject;
		this.substrates[5] = transform.ChildWithName("nota6 podlozhka").gameObject;
		this.substrates[6] = transform.ChildWithName("nota7 podlozhka").gameObject;
		// Clicks land on each manikin's transparent child, which is why OnManikinClick takes the
		// sender's parent.
		this.drum.transform.FindChild("transparent").gameObject.GetComponent<ClickController>().OnClick = this.OnManikinClick;
		this.piano.transform.FindChild("transparent").gameObject.GetComponent<ClickController>().OnClick = this.OnManikinClick;
		this.bell.transform.FindChild("transparent").gameObject.GetComponent<ClickController>().OnClick = this.OnManikinClick;
		this.accordion.transform.FindChild("transparent").gameObject.GetComponent<ClickController>().OnClick = this.OnManikinClick;
		this.contrabass.transform.FindChild("transparent").gameObject.GetComponent<ClickController>().OnClick = this.OnManikinClick;
		this.violin1.transform.FindChild("transparent").gameObject.GetComponent<ClickController>().OnClick = this.OnManikinClick;
		this.violin2.transform.FindChild("transparent").gameObject.GetComponent<ClickController>().OnClick = this.OnManikinClick;
	}

	/// <summary>
	/// Resets every note to green at rest, hooks the substrate clicks and pauses background music,
	/// which OnClose resumes. gamePhase is not reset here.
	/// </summary>
	public override void Init()
	{
		foreach (GameObject green in this.greens)
		{
			green.GetComponent<SpriteController>().Alpha = 1f;
			green.transform.localScale = Vector3.one;
			green.transform.eulerAngles = Vector3.zero;
		}
		foreach (GameObject purple in this.purples)
		{
			purple.GetComponent<SpriteController>().Alpha = 0f;
			purple.transform.localScale = Vector3.one;
			purple.transform.eulerAngles = Vector3.zero;
		}
		foreach (GameObject substrate in this.substrates)
		{
			substrate.GetComponent<SpriteController>().Alpha = 1f;
			substrate.transform.localScale = Vector3.one;
			substrate.transform.eulerAngles = Vector3.zero;
			substrate.GetComponent<ClickController>().OnClick = this.OnNoteClick;
		}
		this.note = 1;
		this.timer = 0f;
		Singleton<Music>.Instance.audioSource.Pause();
	}

	/// <summary>
	/// Returns to IDLE and silences every source and animation, so nothing from an unfinished round
	/// keeps playing.
	/// </summary>
	public override void OnClose()
	{
		base.OnClose();
		this.gamePhase = Phases.IDLE;
		GetComponent<AudioSource>().Stop();
		this.drum.GetComponent<AudioSource>().Stop();
		this.piano.GetComponent<AudioSource>().Stop();
		this.accordion.GetComponent<AudioSource>().Stop();
		this.violin1.GetComponent<AudioSource>().Stop();
		this.violin2.GetComponent<AudioSource>().Stop();
		this.bell.GetComponent<AudioSource>().Stop();
		this.contrabass.GetComponent<AudioSource>().Stop();
		this.drum.GetComponent<Animator>().SetBool("active", false);
		this.piano.GetComponent<Animator>().SetBool("active", false);
		this.accordion.GetComponent<Animator>().SetBool("active", false);
		this.violin1.GetComponent<Animator>().SetBool("active", false);
		this.violin2.GetComponent<Animator>().SetBool("active", false);
		this.bell.GetComponent<Animator>().SetBool("active", false);
		this.contrabass.GetComponent<Animator>().SetBool("active", false);
		Singleton<Music>.Instance.audioSource.Play();
	}

	private void OnNoteClick(GameObject sender, Vector2 point)
	{
		// Only the current note's substrate starts a round. IndexOf gives -1 for any other object,
		// and once note is 8 no substrate matches.
		if (System.Array.IndexOf(this.substrates, sender) == this.note - 1)
		{
			// Clears the wobble so the note sits upright while the mix plays.
			this.SetScaleAndRotation(1f, 0f);
			this.PlayGameForNote(this.note);
			this.gamePhase = Phases.PLAY_FIRST_MIX;
		}
	}

	private void OnManikinClick(GameObject sender, Vector2 point)
	{
		// Accepted only in REPEAT_SOUND and only for as many clicks as the sequence has, so
		// currentRepeatInstruments never outgrows instrumentsSequence.
		if (this.gamePhase == Phases.REPEAT_SOUND && this.currentRepeatIndex < this.instrumentsSequence.Count)
		{
			SelectedInstrument selectedInstrument = this.GetSelectedInstrument(sender.transform.parent.gameObject);
			Instrument instrument = this.instrumentsSequence[this.currentRepeatIndex];
			// A mismatch does not end the round; the player still makes every click and hears
			// every sound before scoring.
			if (instrument.go != selectedInstrument.go)
			{
				this.corrected = false;
			}
			this.currentRepeatInstruments.Add(selectedInstrument);
			AudioSource audioSource = selectedInstrument.go.GetComponent<AudioSource>();
			audioSource.volume = SoundManager.soundVolume;
			audioSource.clip = selectedInstrument.clip;
			// Clicking the same manikin again restarts its AudioSource, and both click records
			// then finish when it stops.
			audioSource.Play();
			selectedInstrument.go.GetComponent<Animator>().SetBool("active", true);
			this.currentRepeatIndex++;
		}
	}

	private void PlayGameForNote(int note)
	{
		// Rebuilds the sequence, resets the round state and starts the mix, which Update then
		// steps through in PLAY_FIRST_MIX. A note outside 1 to 7 would leave the sequence empty
		// and mix unchanged.
		this.instrumentsSequence.Clear();
		switch (note)
		{
		case 1:
			this.instrumentsSequence.Add(new Instrument(this._1_1_baraban, this.drum, 0f));
			this.instrumentsSequence.Add(new Instrument(this._1_2_piano, this.piano, 1.125f));
			this.mix = this._1_mix;
			break;
		case 2:
			this.instrumentsSequence.Add(new Instrument(this._2_1_bass, this.contrabass, 0f));
			this.instrumentsSequence.Add(new Instrument(this._2_2_bayan, this.accordion, 1.846f));
			this.instrumentsSequence.Add(new Instrument(this._1_1_baraban, this.drum, 3.375f));
			this.mix = this._2_mix;
			break;
		case 3:
			this.instrumentsSequence.Add(new Instrument(this._3_1_bell, this.bell, 0f));
			this.instrumentsSequence.Add(new Instrument(this._3_2_violin1, this.violin1, 1.5f));
			this.instrumentsSequence.Add(new Instrument(this._3_3_violin2, this.violin2, 2.59f));
			this.mix = this._3_mix;
			break;
		// Example: note 4 starts piano at 0 s, accordion at 0.75 s, violin1 at 1.5 s and bell at
		// 2.25 s.
		case 4:
			this.instrumentsSequence.Add(new Instrument(this._4_1_piano, this.piano, 0f));
			this.instrumentsSequence.Add(new Instrument(this._4_2_bayan, this.accordion, 0.75f));
			this.instrumentsSequence.Add(new Instrument(this._4_3_violin1, this.violin1, 1.5f));
			this.instrumentsSequence.Add(new Instrument(this._4_4_bell, this.bell, 2.25f));
			this.mix = this._4_mix;
			break;
		case 5:
			this.instrumentsSequence.Add(new Instrument(this._5_1_piano, this.piano, 0f));
			this.instrumentsSequence.Add(new Instrument(this._5_2_violin1, this.violin1, 1.5f));
			this.instrumentsSequence.Add(new Instrument(this._5_3_violin2, this.violin2, 3.375f));
			this.mix = this._5_mix;
			break;
		case 6:
			this.instrumentsSequence.Add(new Instrument(this._2_1_bass, this.contrabass, 0f));
			this.instrumentsSequence.Add(new Instrument(this._6_2_bell, this.bell, 1.125f));
			this.instrumentsSequence.Add(new Instrument(this._1_1_baraban, this.drum, 2.25f));
			this.instrumentsSequence.Add(new Instrument(this._6_4_violin2, this.violin2, 3.375f));
			this.mix = this._6_mix;
			break;
		case 7:
			this.instrumentsSequence.Add(new Instrument(this._7_1_bayan, this.accordion, 0f));
			this.instrumentsSequence.Add(new Instrument(this._2_1_bass, this.contrabass, 1.125f));
			this.instrumentsSequence.Add(new Instrument(this._7_3_piano, this.piano, 2.25f));
			this.instrumentsSequence.Add(new Instrument(this._7_4_bell, this.bell, 3.375f));
			this.instrumentsSequence.Add(new Instrument(this._7_5_violin1, this.violin1, 4.5f));
			this.mix = this._7_mix;
			break;
		}
		this.currentRepeatInstruments.Clear();
		this.corrected = true;
		this.currentRepeatIndex = 0;
		this.gameTimer = 0f;
		AudioSource audioSource = GetComponent<AudioSource>();
		audioSource.volume = SoundManager.soundVolume;
		audioSource.clip = this.mix;
		audioSource.Play();
	}

	private void Update()
	{
		if (this.gamePhase == Phases.IDLE)
		{
			this.timer += Time.deltaTime;
			// Example: at timer ≈ 0.52 s, sin(1.57) ≈ 1, so scale is 1.05 and rotation is 9
			// degrees. The wobble repeats every 2π/3 ≈ 2.09 s.
			float scale = 1f + 0.05f * Mathf.Sin(this.timer * 3f);
			float rotation = 9f * Mathf.Sin(this.timer * 3f);
			this.SetScaleAndRotation(scale, rotation);
		}
		else
		{
			// Every phase except IDLE goes to UpdateGame, which does nothing for UNDEFINED.
			this.UpdateGame();
		}
	}

	private void UpdateGame()
	{
		switch (this.gamePhase)
		{
		case Phases.PLAY_FIRST_MIX:
			this.gameTimer += Time.deltaTime;
			for (int i = 0; i < this.instrumentsSequence.Count; i++)
			{
				Instrument instrument = this.instrumentsSequence[i];
				// Example with note 4 at gameTimer 1.0: piano (0 s) and accordion (0.75 s) have
				// started, while violin1 and bell have not.
				if (this.gameTimer > instrument.time)
				{
					// Switches the animator on only while its base layer is in the Null state.
					if (instrument.go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Null"))
					{
						instrument.go.GetComponent<Animator>().SetBool("active", true);
					}
				}
			}
			// The end of the mix, not gameTimer, decides when the repeat phase begins. At that
			// point every animation in the sequence is switched off.
			if (!GetComponent<AudioSource>().isPlaying)
			{
				for (int j = 0; j < this.instrumentsSequence.Count; j++)
				{
					Instrument instrument = this.instrumentsSequence[j];
					Debug.Log("off " + instrument.go.name);
					instrument.go.GetComponent<Animator>().SetBool("active", false);
				}
				this.gamePhase = Phases.REPEAT_SOUND;
			}
			break;
		case Phases.REPEAT_SOUND:
		{
			// finishedCount counts clicks whose sound ended on an earlier frame. An entry flagged
			// in this loop is counted on the next frame.
			int finishedCount = 0;
			for (int k = 0; k < this.currentRepeatInstruments.Count; k++)
			{
				SelectedInstrument selectedInstrument = this.currentRepeatInstruments[k];
				if (selectedInstrument.isPlaying)
				{
					if (!selectedInstrument.go.GetComponent<AudioSource>().isPlaying)
					{
						selectedInstrument.go.GetComponent<Animator>().SetBool("active", false);
						selectedInstrument.isPlaying = false;
					}
				}
				else
				{
					finishedCount++;
				}
			}
			// Scoring waits until as many clicks as the sequence has were made and all their
			// sounds have ended. Before any click the count is 0, below the two to five steps of
			// every sequence.
			if (finishedCount == this.instrumentsSequence.Count)
			{
				if (this.corrected)
				{
					// Both tweens take one second: the green note fades out while the purple one
					// fades in.
					HOTween.To(this.greens[this.note - 1].GetComponent<SpriteController>(), 1f, new TweenParms().Prop("Alpha", 0));
					HOTween.To(this.purples[this.note - 1].GetComponent<SpriteController>(), 1f, new TweenParms().Prop("Alpha", 1));
					this.note++;
					((SoundManager6)Singleton<SceneManager>.Instance.GetSoundManager()).MakeOkSound();
					// A note value of 8 means all seven notes are solved: the complete button
					// shows, the game state advances, and UNDEFINED stops further play.
					if (this.note == 8)
					{
						this.closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();
						Singleton<GameStatesManager>.Instance.GoToNextGameState();
						this.gamePhase = Phases.UNDEFINED;
						return;
					}
				}
				else
				{
					Singleton<SceneManager>.Instance.GetSoundManager().MakeErrorSound();
				}
				// The phase returns to IDLE either way. After a wrong order, note is unchanged, so
				// the same note wobbles and must be clicked again.
				this.gamePhase = Phases.IDLE;
			}
			break;
		}
		}
	}

	private void SetScaleAndRotation(float scale, float rotation)
	{
		// Touches only the current note's green sprite and substrate. Rotation is in degrees about
		// z.
		this.greens[this.note - 1].transform.localScale = new Vector3(scale, scale, 1f);
		this.greens[this.note - 1].transform.eulerAngles = new Vector3(0f, 0f, rotation);
		this.substrates[this.note - 1].transform.localScale = new Vector3(scale, scale, 1f);
		this.substrates[this.note - 1].transform.eulerAngles = new Vector3(0f, 0f, rotation);
	}

	private SelectedInstrument GetSelectedInstrument(GameObject go)
	{
		// Builds a click record marked as playing. The clip comes from the current sequence when
		// the manikin is in it, otherwise from a fixed default, so a wrong manikin still sounds. A
		// manikin that is neither in the sequence nor one of the seven fields gets no clip.
		SelectedInstrument selectedInstrument = new SelectedInstrument();
		selectedInstrument.go = go;
		selectedInstrument.isPlaying = true;
		for (int i = 0; i < this.instrumentsSequence.Count; i++)
		{
			Instrument instrument = this.instrumentsSequence[i];
			if (instrument.go == go)
			{
				selectedInstrument.clip = instrument.clip;
			}
		}
		if (selectedInstrument.clip == null)
		{
			if (go == this.accordion)
			{
				selectedInstrument.clip = this._2_2_bayan;
			}
			else if (go == this.piano)
			{
				selectedInstrument.clip = this._1_2_piano;
			}
			else if (go == this.violin1)
			{
				selectedInstrument.clip = this._3_2_violin1;
			}
			else if (go == this.violin2)
			{
				selectedInstrument.clip = this._3_3_violin2;
			}
			else if (go == this.bell)
			{
				selectedInstrument.clip = this._4_4_bell;
			}
			else if (go == this.drum)
			{
				selectedInstrument.clip = this._1_1_baraban;
			}
			else if (go == this.contrabass)
			{
				selectedInstrument.clip = this._2_1_bass;
			}
		}
		return selectedInstrument;
	}


}
