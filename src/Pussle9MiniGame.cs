/*
 * Runs a jigsaw mini-game in which each draggable piece is paired by index with a hidden in-place
 * copy. Start pre-places two pieces and wires the drag callbacks for the rest. OnDragging keeps a
 * held piece inside a fixed rectangle. OnDragFinished swaps a piece for its in-place copy when it
 * is dropped close enough, and counts placements until the puzzle is complete. Closing the game
 * can then trigger the stage's finish animation.
 */
using UnityEngine;
using System;

public class Pussle9MiniGame : MiniGame {
    /// <summary>
    /// Paired by index with inplaceParts, so both arrays must list matching pieces in the same
    /// order.
    /// </summary>
    public GameObject[] draggedParts;
    public GameObject[] inplaceParts;

    /// <summary>
    /// Starts at 2 for the two pre-placed pieces, so reaching 19 takes 17 successful drops.
    /// </summary>
    private int counter;
    /// <summary>
    /// Drag limits in world units; OnDragging treats a piece's position as its top-left corner.
    /// </summary>
    private float leftBorder = 1.38f;
    private float bottomBorder = 0.63f;
    private float topBorder = 7.16f;
    private float rightBorder = 8.44f;

    private void Start () {
        for (int i = 0; i < draggedParts.Length; i++)
        {
            GameObject draggedPart = draggedParts[i];
            GameObject inplacePart = inplaceParts[i];
            // Pieces 4 and 12 start already placed: their draggable copies are hidden and their
            // in-place copies stay visible.
            if ((i == 12)||(i == 4))
            {
                draggedPart.SetActive(false);
                // Moves the pre-placed pieces 181 sorting steps lower so they draw beneath the
                // pieces still being dragged.
                inplacePart.GetComponent<SpriteRenderer>().sortingOrder = inplacePart.GetComponent<SpriteRenderer>().sortingOrder - 181;
            }
            else
            {
                // Every other piece gets the drag callbacks and takes its copy's sorting order.
                // Its in-place copy stays hidden until the piece is dropped in the right spot.
                draggedPart.GetComponent<DraggingController>().useDelta = true;
                draggedPart.GetComponent<DraggingController>().OnDragStarted = OnDragStarted;
                draggedPart.GetComponent<DraggingController>().OnDragging = OnDragging;
                draggedPart.GetComponent<DraggingController>().OnDragFinished = OnDragFinished;
                draggedPart.GetComponent<SpriteRenderer>().sortingOrder = inplacePart.GetComponent<SpriteRenderer>().sortingOrder;
                inplacePart.SetActive(false);
            }
        }
        counter = 2;
    }

    private void OnDragStarted(GameObject sender, Vector2 point)
    {
    }

    private void OnDragging(GameObject sender, Vector2 point)
    {
        // Uses the sprite size so the whole piece, not just its anchor, stays within the borders.
        Vector3 size = sender.GetComponent<SpriteRenderer>().sprite.bounds.size;
        if (point.x < leftBorder)
        {
            point.x = leftBorder;
        }
        // Example: with a width of 1 and x at 8.0, 8.0 + 1 exceeds 8.44, so x becomes 7.44.
        if (point.x + size.x > rightBorder)
        {
            point.x = rightBorder - size.x;
        }
        if (point.y < bottomBorder + size.y)
        {
            point.y = bottomBorder + size.y;
        }
        if (point.y > topBorder)
        {
            point.y = topBorder;
        }
        sender.transform.position = new Vector3(point.x, point.y, 0);
    }

    private void OnDragFinished(GameObject sender, Vector2 point, Vector2 pointWithDelta)
    {
        // Finds the dropped piece's slot so it can be matched with its in-place copy.
        int index = Array.IndexOf(draggedParts, sender);
        GameObject inplacePart = inplaceParts[index];
        Vector3 inplacePartPosition = inplacePart.transform.position;
        // A drop counts only when it lands within 0.1 units of the target on both axes. Otherwise
        // the piece stays where it was released.
        if ((Mathf.Abs(pointWithDelta.x - inplacePartPosition.x) < 0.1f)&&(Mathf.Abs(pointWithDelta.y - inplacePartPosition.y) < 0.1f))
        {
            sender.SetActive(false);
            inplacePart.SetActive(true);
            // Pushes the placed piece 190 sorting steps lower so pieces still being dragged draw
            // above it.
            inplacePart.GetComponent<SpriteRenderer>().sortingOrder = inplacePart.GetComponent<SpriteRenderer>().sortingOrder - 190;
            
            Singleton<SceneManager>.Instance.GetSoundManager().MakeFound3Sound();
            counter++;
            // On the final placement, shows the complete button and advances the game state.
            if (counter == 19)
            {
                this.closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();
                Singleton<GameStatesManager>.Instance.GoToNextGameState();
            }
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        // The finish animation plays only once the state has moved past the airplane mini-game and
        // saving is active.
        if ((Singleton<GameStatesManager>.Instance.currentState != GameStatesManager.States.Stage9_AirplaneMinigame)&&(Persistent.SaveActive))
        {
            FinishAnimation animation = GameObject.Find("Scripts").GetComponent<FinishAnimation>();
            animation.Play();
        }
    }
}
