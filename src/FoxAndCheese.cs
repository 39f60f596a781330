/*
 * Runs a sliding puzzle on a 3-row, 2-column board holding the values 1 to 6, where squards[i]
 * shows value i+1 and is drawn at the slot that holds it. Setup shuffles the board, places the
 * pieces and gives each piece two child copies. A drag locks a direction, then slides the touched
 * row or column. On release the offset is rounded to whole slots, the board line is rotated
 * cyclically, the line is tweened home, and PrepareNext snaps every piece, re-enables input and
 * checks for the order 1 to 6.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class FoxAndCheese : MiniGame               
{
	private enum MovementDirection
	{
		Unknown,
		Horizontal,
		Vertical
	}

	public GameObject ptic;
	public GameObject jukCutScene;
	private int[,] board;
	public GameObject touchQuad;
	private Vector2 startPoint;
	private Rect rect;
	/// <summary>
	/// This is the slot pitch in world units; the 3.62 and 5.43 below are two and three pitches,
	/// the length of a row and of a column.
	/// </summary>
	private const float squardSize = 1.81f;
	public List<GameObject> squards;

	/// <summary>
	/// Each piece has two copies, placed one line length before and after it when a drag begins, so
	/// a piece sliding off one end of the line is shown entering at the other end.
	/// </summary>
	private List<GameObject> squards2;
	private List<GameObject> squards3;
	private int dx1, dy1, dx2, dy2, dx3, dy3;
	/// <summary>
	/// This is the slot shift chosen at release; positive dx moves right, and positive dy moves
	/// down the board towards higher rows.
	/// </summary>
	private int dx, dy;
	
	private Vector3 basePosition;
	private bool userInteractive;

	private MovementDirection movementDirection;

	/// <summary>
	/// These are indices into squards for the pieces in the dragged row (index1, index2) or column
	/// (index1 to index3, from top to bottom).
	/// </summary>
	private Tuple currentTuple;

	public override void Setup()
	{
		base.Setup();
		touchQuad.GetComponent<DraggingController>().OnDragStarted = OnDragStarted;
		touchQuad.GetComponent<DraggingController>().OnDragging = OnDragging;
		touchQuad.GetComponent<DraggingController>().OnDragFinished = OnDragFinished;
		rect = touchQuad.GetComponent<RectFeature>().rect;

		// The -1 fill keeps unfilled slots from matching any draw, so the rejection loop only
		// refuses values already placed, and the board ends as a shuffle of 1 to 6.
		board = new int[3, 2] {{-1, -1}, {-1, -1}, {-1, -1}};
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 2; j++)
			{
		        int val = 0;
		        do
		        {
			        val = Random.Range(1, 7);
                    for (int k = 0; k < 3; k++)
                    {
                        for (int l = 0; l < 2; l++)
                        {
                            if (board[k, l] == val)
                            {
                                val = -1;
                            }
                        }
                    }
                } while (val == -1);

                board[i, j] = val;
		    }
		}

		movementDirection = MovementDirection.Unknown;

		currentTuple = new Tuple();

		// This is read before the loop moves any piece, so the top-left slot is where squards[0]
		// sits in the scene.
		basePosition = squards[0].transform.position;

		squards2 = new List<GameObject>();
		squards3 = new List<GameObject>();
		for (int i = 0; i < squards.Count; i++)
		{
			// squards[i] shows value i+1, so it goes to whichever slot holds that value.
			squards[i].transform.position = SquardPosition(i);

			squards2.Add((GameObject) Instantiate(Resources.Load("Stage8/Prefabs/fox/squard_" + (i+1))));
			squards2[i].transform.parent = squards[i].transform;
			squards2[i].transform.position = squards[i].transform.position;

			squards3.Add((GameObject) Instantiate(Resources.Load("Stage8/Prefabs/fox/squard_" + (i+1))));
			squards3[i].transform.parent = squards[i].transform;
			squards3[i].transform.position = squards[i].transform.position;
		}
		userInteractive = true;
	}

	private void OnDragStarted(GameObject sender, Vector2 point)
	{
		if (!userInteractive) return;

		this.startPoint = point;
	}

	private void OnDragging(GameObject sender, Vector2 point)
	{
		if (!userInteractive) return;

		var delta = point - startPoint;

		// The first movement past 0.05 on either axis fixes the direction along the larger axis
		// until PrepareNext resets it. That call only picks the line; pieces start moving on the
		// next call.
		if (movementDirection == MovementDirection.Unknown)
		{
			if (Mathf.Abs(delta.x) > 0.05f || Mathf.Abs(delta.y) > 0.05f)
			{
				if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
				{
					movementDirection = MovementDirection.Horizontal;
				}
				else
				{
					movementDirection = MovementDirection.Vertical;
				}

				currentTuple = CurrentTuple();
			}
		}
		else
		{
			float v = 0f;
			if (movementDirection == MovementDirection.Horizontal)
			{
				v = delta.x;
			}
			else
			{
				v = delta.y;
			}

		    // The offset is clamped to one pitch for a two-slot row and two pitches for a
		    // three-slot column. It is added to the slot position rather than accumulated, so each
		    // call sets an absolute offset.
		    v = Mathf.Clamp(v, -squardSize * (movementDirection == MovementDirection.Horizontal ? 1f : 2f), squardSize * (movementDirection == MovementDirection.Horizontal ? 1f : 2f));


			if (movementDirection == MovementDirection.Horizontal)
			{
				squards[currentTuple.index1].transform.position = SquardPosition(currentTuple.index1) + new Vector3(v, 0f, 0f);
				squards[currentTuple.index2].transform.position = SquardPosition(currentTuple.index2) + new Vector3(v, 0f, 0f);
			}
			else
			{
				squards[currentTuple.index1].transform.position = SquardPosition(currentTuple.index1) + new Vector3(0f, v, 0f);
				squards[currentTuple.index2].transform.position = SquardPosition(currentTuple.index2) + new Vector3(0f, v, 0f);
				squards[currentTuple.index3].transform.position = SquardPosition(currentTuple.index3) + new Vector3(0f, v, 0f);
			}
		}
	}

	private void OnDragFinished(GameObject sender, Vector2 point, Vector2 pointWithDelta)
	{
		if (!userInteractive) return;
		// A release before any direction was chosen, such as a tap, changes nothing and leaves
		// input on.
		if (movementDirection == MovementDirection.Unknown) return;

		userInteractive = false;
		var delta = pointWithDelta - this.startPoint;
		float v = 0f;
		if (movementDirection == MovementDirection.Horizontal)
		{
			v = delta.x;
		}
		else
		{
			v = delta.y;
		}
	    v = Mathf.Clamp(v, -squardSize * (movementDirection == MovementDirection.Horizontal ? 1f : 2f), squardSize * (movementDirection == MovementDirection.Horizontal ? 1f : 2f));

	    // The offset is rounded to the nearest slot, with 0.905 (half a pitch) as the threshold. A
	    // v of 1.0 gives dx 1. A v of 0.8 gives dx 0, so Reorder leaves the board unchanged and
	    // the line springs back to its slots.
	    dx = 0;
	    dy = 0;
	    // index names the piece whose move does not wrap: index1 for right and down, index2 for
	    // left, index3 for up. For example, dx 1 takes index1 from column 0 to column 1, while
	    // index2 wraps around to column 0.
	    int index = currentTuple.index1;

		if (movementDirection == MovementDirection.Horizontal)
		{
            if (v < 0f)
            {
                //naleve
			    if (v < -squardSize - 0.905f)
			    {
				    dx = -2;
			    }
			    else if (v < -squardSize)
			    {
				    dx = -1;
				    index = currentTuple.index2;
			    }
			    else if (v < -0.905f)
			    {
				    dx = -1;
				    index = currentTuple.index2;
			    }
            }
            else
            {
                //napravo
			    if (v > squardSize + 0.905f)
			    {
				    dx = 2;
			    }
			    else if (v > squardSize)
			    {
				    dx = 1;
			    } else if (v > 0.905f)
			    {
				    dx = 1;
			    }
            }
		}
		else
		{
            if (v < 0f)
            {
                //vniz
			    if (v < -squardSize - 0.905f)
			    {
				    dy = 2;
			    }
			    else if (v < -squardSize)
			    {
				    dy = 1;
			    }
			    else if (v < -0.905f)
			    {
				    dy = 1;
			    }
            }
            else
            {
                //vverh
			    if (v > squardSize + 0.905f)
			    {
				    dy = -2;
				    index = currentTuple.index3;
			    }
			    else if (v > squardSize)
			    {
				    dy = -1;
				    index = currentTuple.index3;
			    }
			    else if (v > 0.905f)
			    {
				    dy = -1;
				    index = currentTuple.index3;
			    }
            }
		}

        // The reference piece's dragged position is read here, and its new slot is read after
        // Reorder. The difference is the short distance left to travel, and Shift applies it to
        // the whole line.
        var position = squards[index].transform.position;
		Reorder();

	    Shift(SquardPosition(index)-position);
	}

	private void Shift(Vector3 deltaPos)
    {
        float duration = 0.3f;

		HOTween.To(squards[currentTuple.index1].transform, duration, new TweenParms().Prop("position", squards[currentTuple.index1].transform.position + deltaPos).Ease(EaseType.EaseOutSine));

		if (movementDirection == MovementDirection.Vertical)
		{
			HOTween.To(squards[currentTuple.index3].transform, duration, new TweenParms().Prop("position", squards[currentTuple.index3].transform.position + deltaPos).Ease(EaseType.EaseOutSine));
		}

		// All tweens share one duration, so the callback hangs on the last one made: it ends after
		// the others, and the snap then leaves every piece in its slot.
		HOTween.To(squards[currentTuple.index2].transform, duration, new TweenParms().Prop("position", squards[currentTuple.index2].transform.position + deltaPos).Ease(EaseType.EaseOutSine).OnComplete(PrepareNext));
    }

	/// <summary>
	/// Snaps every piece and its copies exactly to the board slots, then re-enables input and
	/// checks whether the puzzle is solved; a solved puzzle takes no more input.
	/// </summary>
	private void PrepareNext()
	{
		for (int i = 0; i < squards.Count; i++)
		{
			squards[i].transform.position = SquardPosition(i);
			squards2[i].transform.position = squards[i].transform.position;
			squards3[i].transform.position = squards[i].transform.position;
		}

		movementDirection = MovementDirection.Unknown;
		userInteractive = true;

		// The puzzle is solved when the board reads 1 to 6 row by row from the top: {1,2}, {3,4},
		// {5,6}.
		bool solved = true;
		int val = 1;
		for (int i = 0; i < 3;++i)
		{
			for (int j = 0; j < 2; ++j)
			{
				if (board[i,j] != val)
				{
					solved = false;
				}
				++val;
			}
		}

		if (solved)
		{
			// The winning branch can only run once, because input stays off from here on.
			userInteractive = false;
			GameObject.Find("FoxCamera").SetActive(false);
			transform.ChildWithName("cheeseWhiteQuad").gameObject.SetActive(false);
			transform.ChildWithName("center_bg").gameObject.SetActive(true);
			closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();
			Singleton<GameStatesManager>.Instance.GoToNextGameState();
		}
	}

	/// <summary>
	/// Wraps a row index into 0 to 2 for shifts of up to two: pos 2 with delta 2 gives 1, and pos 0
	/// with delta -1 gives 2.
	/// </summary>
	private int NewPosition(int pos, int delta)
	{
		if (delta > 0)
		{
			if (pos + delta > 2)
			{
				return (pos + delta) - 3;
			}
			else
			{
				return pos + delta;
			}
		}
		else if (delta < 0)
		{
			if (pos + delta < 0)
			{
				return (pos + delta) + 3;
			}
			else
			{
				return pos + delta;
			}
		}
		else
		{
			return pos;
		}
	}

	/// <summary>
	/// Wraps a column index into 0 to 1, so with two columns any shift of one swaps them: pos 0
	/// with delta 1 gives 1, and pos 1 with delta 1 gives 0.
	/// </summary>
	private int NewPositionHorizontal(int pos, int delta)
	{
		if (delta > 0)
		{
			if (pos + delta > 1)
			{
				return (pos + delta) - 2;
			}
			else
			{
				return pos + delta;
			}
		}
		else if (delta < 0)
		{
			if (pos + delta < 0)
			{
				return (pos + delta) + 2;
			}
			else
			{
				return pos + delta;
			}
		}
		else
		{
			return pos;
		}
	}

	/// <summary>
	/// Finds the slot holding value index+1 and converts it to world space, with columns going
	/// right and rows going down from basePosition. If board[1,1] holds 3, squards[2] goes to
	/// basePosition plus (1.81, -1.81). When no slot holds the value, the result is Vector3.zero.
	/// </summary>
	private Vector3 SquardPosition(int index)
	{
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				if (board[i, j] == index + 1)
				{
					return this.basePosition + new Vector3(squardSize* j, -(squardSize * i), 0f);
				}
			}
		}
		return Vector3.zero;
	}

    private void Reorder()
    {
        // Row and column come from the drag start point, so startPoint must be the same one
        // CurrentTuple used. rect's y grows upward while board rows go down, hence the 2 minus: an
        // offset of 4.0 above rect.y truncates to 2 and gives row 0.
        int column = (int) (((startPoint.x - rect.x) / squardSize));
        int row = 2 - (int) ((startPoint.y - rect.y) / squardSize);

        if (movementDirection == MovementDirection.Horizontal)
        {
			int val1 = board[row,0];
            int val2 = board[row,1];

            board[row, NewPositionHorizontal(0, dx)] = val1;
            board[row, NewPositionHorizontal(1, dx)] = val2;
        }
        else
        {
	        int val1 = board[0, column];
	        int val2 = board[1, column];
	        int val3 = board[2, column];

            board[NewPosition(0, dy), column] = val1;
            board[NewPosition(1, dy), column] = val2;
            board[NewPosition(2, dy), column] = val3;
        }
    }

    private Tuple CurrentTuple()
    {
        int column = (int)(((startPoint.x - rect.x) / squardSize));
        int row = 2 - (int)((startPoint.y - rect.y) / squardSize);

        if (movementDirection == MovementDirection.Horizontal)
        {
            currentTuple.index1 = board[row,0] - 1;
            currentTuple.index2 = board[row,1] - 1;

            squards2[currentTuple.index1].transform.position = squards[currentTuple.index1].transform.position - new Vector3(3.62f, 0f, 0f);
			squards2[currentTuple.index2].transform.position = squards[currentTuple.index2].transform.position - new Vector3(3.62f, 0f, 0f);

			squards3[currentTuple.index1].transform.position = squards[currentTuple.index1].transform.position + new Vector3(3.62f, 0f, 0f);
			squards3[currentTuple.index2].transform.position = squards[currentTuple.index2].transform.position + new Vector3(3.62f, 0f, 0f);
        }
        else
        {
            currentTuple.index1 = board[0,column] - 1;
            currentTuple.index2 = board[1,column] - 1;
            currentTuple.index3 = board[2,column] - 1;

			squards2[currentTuple.index1].transform.position = squards[currentTuple.index1].transform.position - new Vector3(0f, 5.43f, 0f);
			squards2[currentTuple.index3].transform.position = squards[currentTuple.index3].transform.position - new Vector3(0f, 5.43f, 0f);
			squards2[currentTuple.index2].transform.position = squards[currentTuple.index2].transform.position - new Vector3(0f, 5.43f, 0f);

			squards3[currentTuple.index1].transform.position = squards[currentTuple.index1].transform.position + new Vector3(0f, 5.43f, 0f);
			squards3[currentTuple.index2].transform.position = squards[currentTuple.index2].transform.position + new Vector3(0f, 5.43f, 0f);
			squards3[currentTuple.index3].transform.position = squards[currentTuple.index3].transform.position + new Vector3(0f, 5.43f, 0f);
        }
        return this.currentTuple;
    }

	public override void OnClose()
	{
		base.OnClose();

		// Closing plays the follow-up scene only when the game state is no longer
		// Stage8_FoxMinigame and Persistent.SaveActive holds.
		if (Singleton<GameStatesManager>.Instance.currentState != GameStatesManager.States.Stage8_FoxMinigame && Persistent.SaveActive)
		{
			ptic.GetComponent<Animator>().SetBool("walking", false);
			ptic.GetComponent<Animator>().Play("ptic_zelenyi_vuglyaduvaet");
			jukCutScene.GetComponent<JukCutSceneStage8>().PlayCutScene();
		}
	}
}
