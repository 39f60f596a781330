/*
 * Runs a slice-assembly puzzle. Setup saves where each slice sits in the scene as its target,
 * scatters the slice at random inside a fixed rectangle, and routes its drag events to the
 * handlers below. OnDragging keeps a dragged slice inside that rectangle. OnDragFinished locks a
 * slice in place when it is dropped near its target. The 31st locked slice shows the complete
 * button and advances the game state.
 */
using UnityEngine;

public class DoorGame: MiniGame
{
	public GameObject[] slices;
	public GameObject bottomContainer;
	public GameObject finalCutScene;

	/// <summary>
	/// Parallel to slices. A slice's target is found by its index from Array.IndexOf.
	/// </summary>
	Vector3[] correctPositions;
	Vector3 oldPosition;
	/// <summary>
	/// Number of slices locked so far. Setup resets it.
	/// </summary>
	int counter;

	/// <summary>
	/// World-space rectangle shared by the random scatter in Setup and the clamp in OnDragging.
	/// </summary>
	float leftBorder = 1.316625f;
	float bottomBorder = 0.6245136f;
	float topBorder = 6.974054f;
	float rightBorder = 8.797956f;

	public override void Setup()
	{
		base.Setup();
		counter = 0;
		this.correctPositions = new Vector3[this.slices.Length];
		for(int i=0; i<this.slices.Length; i++)
		{
			GameObject slice = this.slices[i];
			// This must be read before the slice is moved below, or the target would become the
			// random position.
			this.correctPositions[i] = slice.transform.position;

			Vector3 size = slice.GetComponent<SpriteRenderer>().sprite.bounds.size;
			
			slice.transform.position = new Vector3(Random.Range(leftBorder, rightBorder - size.x),
			                                       Random.Range(bottomBorder + size.y, topBorder),
			                                       0);
			
			slice.GetComponent<DraggingController>().useDelta = true;
			slice.GetComponent<DraggingController>().OnDragStarted = OnDragStarted;
			slice.GetComponent<DraggingController>().OnDragging =OnDragging;
			slice.GetComponent<DraggingController>().OnDragFinished = OnDragFinished;
		}
	}

	private void OnDragStarted(GameObject sender, Vector2 point)
	{
	}
		 
	private void OnDragging(GameObject sender, Vector2 point)
	{
		Vector3 size = sender.GetComponent<SpriteRenderer>().sprite.bounds.size;
		
		// The clamp keeps x in [leftBorder, rightBorder - width] and y in [bottomBorder + height,
		// topBorder]. For example, a slice 2 units wide can sit at x from 1.316625 to 6.797956.
		if(point.x < leftBorder)
			point.x = leftBorder;
		if(point.x + size.x > rightBorder)
			point.x = rightBorder - size.x;
		
		if(point.y < bottomBorder + size.y)
			point.y = bottomBorder + size.y;
		if(point.y > topBorder)
			point.y = topBorder;
		
		sender.transform.position = new Vector3(point.x, point.y, 0);
	}
	private void OnDragFinished(GameObject sender, Vector2 point, Vector2 pointWithDelta)
	{
		// The drop counts only within 0.1 units of the target on both axes, measured with
		// pointWithDelta rather than the raw pointer.
		if(Mathf.Abs(pointWithDelta.x - this.correctPositions[System.Array.IndexOf(this.slices, sender)].x)<0.1f &&
		   Mathf.Abs(pointWithDelta.y - this.correctPositions[System.Array.IndexOf(this.slices, sender)].y)<0.1f)
		{
			// A slice that is already locked has dragging disabled, so it returns here and cannot
			// add to counter twice.
			if(!sender.GetComponent<DraggingController>().enabled)
				return;
			Singleton<SceneManager>.Instance.GetSoundManager().MakeFound3Sound();
			sender.transform.position = this.correctPositions[System.Array.IndexOf(this.slices, sender)];
			sender.GetComponent<SpriteRenderer>().sortingOrder = 2000;
			sender.GetComponent<DraggingController>().enabled = false;
			counter++;
			// The equality test fires once, on the 31st lock only.
			if(counter==31)
			{
				closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();
				Singleton<GameStatesManager>.Instance.GoToNextGameState();
			}
		}
	}

	public override void OnClose()
	{
		base.OnClose();
		// The closing cut scene plays only in its game state and while saving is active.
		if(Singleton<GameStatesManager>.Instance.currentState == GameStatesManager.States.Stage6_FinalCutScene && Persistent.SaveActive)
		{
			finalCutScene.GetComponent<FinalCutScene6>().PlayCutScene();
		}
	}
}
