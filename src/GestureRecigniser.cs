/*
 * Turns drags on this object into match-3 input. A drag start is mapped to a board cell. If the
 * pointer then moves more than a third of a cell, the dominant axis and its sign pick the
 * neighbour, and OnSwipe fires once with the from and to positions. If the drag ends near where it
 * began, OnTap fires for the start cell. _cellSelected is cleared by whichever fires first, so one
 * drag gives a swipe or a tap but not both.
 */
using UnityEngine;

public class GestureRecigniser : MonoBehaviour {

    public delegate void Swipe(int fromRow, int fromCol, int toRow, int toCol);
    public delegate void Tap(int row, int col);

    public Game Game;

    public Tap OnTap;
    public Swipe OnSwipe;

    private bool _cellSelected;
    private Vector2 _startPoint;

    private int _selectedRow;
    private int _selectedCol;

    private int _newRow;
    private int _newCol;

    private void Start () {
        Game = GameObject.Find("match3").GetComponent<Game>();

        gameObject.GetComponent<DraggingController>().OnDragStarted = OnDragStarted;
        gameObject.GetComponent<DraggingController>().OnDragging = OnDragging;
        gameObject.GetComponent<DraggingController>().OnDragFinished = OnDragFinished;
    }

    private void OnDragStarted(GameObject sender, Vector2 point) {
        _startPoint = point;

        // Subtracting half a cell puts BasePoint at the centre of cell 0. With BasePoint.x 0 and
        // CellSize 1, x 0.3 gives (0.3+0.5)/1 = 0.8, which is column 0, while x 0.7 gives 1.2,
        // which is column 1.
        _selectedCol = (int)((_startPoint.x - (Game.BasePoint.x - Game.CellSize/2))/Game.CellSize);
        _selectedRow = (int)((_startPoint.y - (Game.BasePoint.y - Game.CellSize/2))/Game.CellSize);


        if (Game.RowCount > _selectedRow && _selectedRow >= 0 && Game.ColCount > _selectedCol && _selectedCol >= 0) {
            _cellSelected = true;
        }

    }

    private void OnDragging(GameObject sender, Vector2 point) {
        if (!_cellSelected) {
            return;
        }

        Vector2 delta = point - _startPoint;

        if (Mathf.Abs(delta.x) > Game.CellSize / 3 || Mathf.Abs(delta.y) > Game.CellSize / 3) {
            _cellSelected = false;

            _newCol = _selectedCol;
            _newRow = _selectedRow;

            // A mostly horizontal drag changes the column, otherwise the row. The target can lie
            // off the board, such as column -1, and is passed on unchecked.
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) {
                if (delta.x < 0) {
                    _newCol = _selectedCol - 1;
                }
                else {
                    _newCol = _selectedCol + 1;
                }
            }
            else {
                if (delta.y < 0) {
                    _newRow = _selectedRow - 1;
                }
                else {
                    _newRow = _selectedRow + 1;
                }
            }

            _cellSelected = false;
            OnSwipe(_selectedRow, _selectedCol, _newRow, _newCol);
        }

    }


    private void OnDragFinished(GameObject sender, Vector2 point, Vector2 pointWithDelta) {
        if (!_cellSelected) {
            return;
        }

        _cellSelected = false;

        Vector2 delta = pointWithDelta - _startPoint;

        // A squared distance under 0.01 means the drag ended less than 0.1 units from its start,
        // which counts as a tap.
        if (delta.sqrMagnitude < 0.01f) {
            OnTap(_selectedRow, _selectedCol);
        }

    }
}
