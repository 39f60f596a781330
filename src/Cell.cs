/*
 * Shows or hides a board cell's overlay layers and animates the cell away. Init must run first to
 * map each cover flag to a child object. SetupForCell switches those children, and Hide holds
 * GameRenderer.AnimateCounter while its tween runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;


public class Cell : MonoBehaviour
{
	public GameRenderer GameRenderer;
	
	Dictionary<Game.Cell, GameObject> _layers;

	public void Init()
	{
		_layers = new Dictionary<Game.Cell, GameObject>();
		
		_layers[Game.Cell.Ice1] = transform.ChildWithName("ice1").gameObject;
		_layers[Game.Cell.Ice2] = transform.ChildWithName("ice2").gameObject;
		_layers[Game.Cell.Chains] = transform.ChildWithName("chains").gameObject;
		_layers[Game.Cell.Bubble] = transform.ChildWithName("bubble").gameObject;
	}

	public void SetupForCell(Game.Cell cell)
	{
		foreach(Game.Cell cellType in this._layers.Keys)
		{
			// A layer shows when its bit is set, so a combined value such as Ice1 with Bubble
			// shows both layers.
			this._layers[cellType].SetActive(((cellType & cell) != 0));
		}
	}

	public void Hide()
	{
		GameRenderer.AnimateCounter++;
		var localScale = transform.localScale;
		
		HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero).OnComplete(() =>
		{
			// The scale is put back before deactivation, so the object reappears at full size when
			// reactivated.
			transform.localScale = localScale;
			gameObject.SetActive(false);
			GameRenderer.AnimateCounter--;
		}));
	}
}
