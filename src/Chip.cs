/*
 * Displays one match-three piece and animates its moves and removal. Init must run before
 * SetupForChip, which shows only the child whose key equals the piece value exactly. Each
 * animation increments GameRenderer.AnimateCounter when it starts and decrements it in the tween's
 * completion callback, so the counter reports how many tweens are still running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;

public class Chip : MonoBehaviour
{
	public GameRenderer GameRenderer;

	Dictionary<Game.Chip, GameObject> _layers;

	private const float animationDuration = 0.3f;

	public void Init()
	{
		_layers = new Dictionary<Game.Chip, GameObject>();
		
		_layers[Game.Chip.Red] = transform.ChildWithName("star").gameObject;
		_layers[Game.Chip.Blue] = transform.ChildWithName("rybka_sin").gameObject;
		_layers[Game.Chip.Yellow] = transform.ChildWithName("rybka_yellow").gameObject;
		_layers[Game.Chip.Green] = transform.ChildWithName("rybka_zelen").gameObject;
		_layers[Game.Chip.Purple] = transform.ChildWithName("rybka_siren").gameObject;
		
		// A colour combined with ComboConer has its own child, so such a piece shows that child
		// instead of the plain one.
		_layers[Game.Chip.Red | Game.Chip.ComboConer] = transform.ChildWithName("star selected").gameObject;
		_layers[Game.Chip.Blue | Game.Chip.ComboConer] = transform.ChildWithName("rybka_sin selected").gameObject;
		_layers[Game.Chip.Yellow | Game.Chip.ComboConer] = transform.ChildWithName("rybka_yellow selected").gameObject;
		_layers[Game.Chip.Green | Game.Chip.ComboConer] = transform.ChildWithName("rybka_zelen selected").gameObject;
		_layers[Game.Chip.Purple | Game.Chip.ComboConer] = transform.ChildWithName("rybka_siren selected").gameObject;
	}
	
	public void SetupForChip(Game.Chip chip)
	{
		foreach(Game.Chip layerChip in _layers.Keys)
		{
			// This is exact equality, not a bit test: a value with no matching key, such as Orange
			// or a colour with Combo4H, leaves every layer hidden.
			_layers[layerChip].SetActive((chip == layerChip));
		}
	}
	public void MoveTo(Vector3 pos)
	{
		GameRenderer.AnimateCounter++;
		
		HOTween.To(transform, animationDuration, new TweenParms().Prop("position", pos).OnComplete(() =>
		{
            GameRenderer.AnimateCounter--;
		}));

	}
	public void SpinTo(Vector3 pos)
	{
		GameRenderer.AnimateCounter++;

		// Two Yoyo loops go out to pos and back again, so the piece ends where it started.
		HOTween.To(transform, animationDuration, new TweenParms().Prop("position", pos).Loops(2, LoopType.Yoyo)
            .OnComplete(() =>
            {
                GameRenderer.AnimateCounter--;
            }));
	}

	public void Hide()
	{
		GameRenderer.AnimateCounter++;

		var localScale = transform.localScale;

		HOTween.To(transform, animationDuration, new TweenParms().Prop("localScale", Vector3.zero).OnComplete(() =>
		{
			transform.localScale = localScale;
			gameObject.SetActive(false);
			GameRenderer.AnimateCounter--;
		}));
	}
}
