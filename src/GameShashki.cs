/*
 * Gives the shashki complete button an empty click handler, and does nothing else per frame.
 */
using UnityEngine;

public class GameShashki : MonoBehaviour
{
	private void Start()
	{
		transform.ChildWithName("complete button shashki").GetComponent<ButtonController>().OnClick = delegate(GameObject sender)
		{
		};
	}

	private void Update()
	{
	}
}
