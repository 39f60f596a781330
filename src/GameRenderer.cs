/*
 * Draws the match-3 board held in Game using pooled Chip and Cell objects, one pool entry per
 * board position of each kind. Each Render pass reads the per-position actions that Game has set.
 * It builds the next chip and cell grids from the current ones, starting move, spin, hide, add and
 * re-key changes on the way, then makes the next chip grid current. Setting AnimateCounter to zero
 * closes the animation phase: every action is reset to Empty and Game.AfterAnimation runs.
 */
using UnityEngine;

public class GameRenderer : MonoBehaviour {

    public Game Game;

    private Chip[,] _chipsBoard1;
    private Chip[,] _chipsBoard2;

    /// <summary>
    /// Two grids are kept so that a pass reads only the current grid and writes only the next one.
    /// A chip moving into a cell whose own chip also moves therefore never reads a slot already
    /// changed in the same pass.
    /// </summary>
    private Chip[,] _currentChipsBoard;
    private Chip[,] _nextChipsBoard;

    /// <summary>
    /// A pool entry counts as free while its GameObject is inactive; the lookup methods below hand
    /// out the first free one.
    /// </summary>
    private Chip[] _chipsPool;

    private Cell[,] _cellsBoard1;
    private Cell[,] _cellsBoard2;

    private Cell[,] _currentCellsBoard;
    private Cell[,] _nextCellsBoard;

    private Cell[] _cellsPool;

    // --------- Variables -----------
    public int AnimateCounter{
        get{ 
            return _animateCounter; 
        }
        // Any assignment of zero ends the phase. Clearing every chip and cell action means a later
        // Render only carries the grids over unchanged until Game sets new actions, and
        // Game.AfterAnimation is called only after that clearing.
        set{
            _animateCounter = value;
            if (value == 0) {
                // Refresh actions and call afterterAnimationAction
                for (int row = 0; row < Game.RowCount; row++) {
                    for (int col = 0; col < Game.ColCount; col++) {
                        Game.ChipActions[row, col] = Game.ChipAction.Empty;
                        Game.CellActions[row, col] = Game.CellAction.Empty;
                    }
                }
                Game.AfterAnimation();
            }
        }
    }
    private int _animateCounter;
    // --------- Logic -----------

    private void Start () {
        // Replaces any inspector-assigned Game with the one on this GameObject. InitChips and
        // InitCells read its sizes and boards, so those must be ready when Start runs.
        Game = gameObject.GetComponent<Game>();

        InitChips();
        InitCells();
    }

    private void InitChips() {

        // Create boards
        _chipsBoard1 = new Chip[Game.RowCount, Game.ColCount];
        _chipsBoard2 = new Chip[Game.RowCount, Game.ColCount];

        _currentChipsBoard = _chipsBoard1;
        _nextChipsBoard = _chipsBoard2;

        // Create pool
        _chipsPool = new Chip[Game.RowCount * Game.ColCount];
        for (int i = 0; i < _chipsPool.Length; i++) {

            // Each pooled chip is instantiated from the Resources prefab, linked back to this
            // renderer, initialised, then deactivated so that it counts as free.
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Stage8/Prefabs/match3/chip"));
            Chip chip = go.GetComponent<Chip>();

            chip.GameRenderer = this;
            chip.Init();
            go.SetActive(false);

            _chipsPool[i] = chip;

            go.transform.parent = this.transform;
        }

        // Fill board

        for (int row = 0; row < Game.RowCount; row++) {
            for (int col = 0; col < Game.ColCount; col++) {

                // The pool holds exactly RowCount times ColCount chips, and all of them are free
                // here, so every position receives a chip matching Game.ChipsBoard.
                Chip chip = ChipForKeyFromPool(Game.ChipsBoard[row, col]);
                _currentChipsBoard[row, col] = chip;

                chip.transform.position = FishPos(row, col);
            }
        }


    }

    private void InitCells() {

        // Create boards
        _cellsBoard1 = new Cell[Game.RowCount, Game.ColCount];
        _cellsBoard2 = new Cell[Game.RowCount, Game.ColCount];

        _currentCellsBoard = _cellsBoard1;
        _nextCellsBoard = _cellsBoard2;

        // Create pool
        _cellsPool = new Cell[Game.RowCount * Game.ColCount];
        for (int i = 0; i < _cellsPool.Length; i++) {

            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Stage8/Prefabs/match3/cell"));
            Cell cell = go.GetComponent<Cell>();

            cell.GameRenderer = this;
            cell.Init();
            go.SetActive(false);

            _cellsPool[i] = cell;

            go.transform.parent = this.transform;
        }

        // Fill board

        for (int row = 0; row < Game.RowCount; row++) {
            for (int col = 0; col < Game.ColCount; col++) {

                Cell cell = CellForKeyFromPool(Game.CellsBoard[row, col]);
                _currentCellsBoard[row, col] = cell;

                cell.transform.position = FishPos(row, col);
            }
        }


    }

    // Get free from pool 
    Chip ChipForKeyFromPool(Game.Chip chip) {
        foreach (Chip item in _chipsPool) {
            if (!item.gameObject.activeSelf) {
                item.gameObject.SetActive(true);
                item.SetupForChip(chip);
                return item;
            }
        }

        // Returns null when no pooled chip is inactive.
        return null;
    }

    // Get from pool 
    Cell CellForKeyFromPool(Game.Cell cell) {
        foreach (Cell item in _cellsPool) {
            if (!item.gameObject.activeSelf) {
                item.gameObject.SetActive(true);
                item.SetupForCell(cell);
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Columns run along x and rows along y from BasePoint, one CellSize apart. For example, with
    /// BasePoint (0,0) and CellSize 1, row 2, column 3 maps to (3, 2, 0).
    /// </summary>
    Vector3 FishPos(int row, int col) {
        return new Vector3(Game.BasePoint.x + col * Game.CellSize, Game.BasePoint.y + row * Game.CellSize, 0);
    }


    // --------- Methods -----------

    public void Render() {


        for (int row = 0; row < Game.RowCount; row++) {
            for (int col = 0; col < Game.ColCount; col++) {
                ProcessChips(row, col);
                ProcessCells(row, col);
            }
        }

        // Change boards
        Chip[,] tempChipsBoard = _currentChipsBoard;
        _currentChipsBoard = _nextChipsBoard;
        _nextChipsBoard = tempChipsBoard;
    }

    void ProcessChips(int row, int col) {
        switch (Game.ChipActions[row, col]) {
            case Game.ChipAction.Move:
                {                    
                    // For Move, BoardXY holds the source position. The chip found there in the
                    // current grid is placed in this slot of the next grid and slides to this
                    // cell.
                    _nextChipsBoard[row, col] = _currentChipsBoard[Game.BoardXY[row, col].Row, Game.BoardXY[row, col].Col];
                    _nextChipsBoard[row, col].MoveTo(FishPos(row, col));
                }

                break;

            case Game.ChipAction.Spin:
                {
                    _nextChipsBoard[row, col] = _currentChipsBoard[row, col];
                    // For Spin, the chip keeps its grid slot but animates toward the position that
                    // BoardXY names.
                    _currentChipsBoard[row, col].SpinTo(FishPos(Game.BoardXY[row, col].Row, Game.BoardXY[row, col].Col));
                }

                break;


            case Game.ChipAction.Delete:
                {
                    // For Delete, the slot becomes empty in the next grid while the old chip plays
                    // its hide.
                    _nextChipsBoard[row, col] = null;
                    _currentChipsBoard[row, col].Hide();
                }

                break;

            case Game.ChipAction.Add:
                {
                    // For Add, a pooled chip set up for the new key starts at the BoardXY position
                    // and moves into this cell, so new chips appear to enter from there.
                    Chip chip = ChipForKeyFromPool(Game.ChipsBoard[row, col]);

                    _nextChipsBoard[row, col] = chip;

                    chip.transform.position = FishPos(Game.BoardXY[row, col].Row, Game.BoardXY[row, col].Col);

                    chip.MoveTo(FishPos(row, col));
                }

                break;

            case Game.ChipAction.Replace:
                {
                    // For Replace, the same chip object stays in the same slot, is snapped to its
                    // cell and takes the new key with no movement.
                    Chip chip = _currentChipsBoard[row, col];
                    _nextChipsBoard[row, col] = chip;

                    chip.transform.position = FishPos(row, col);

                    chip.SetupForChip(Game.ChipsBoard[row, col]);
                }
                break;

            default:
                // Any other action, Empty included, carries the chip over unchanged.
                _nextChipsBoard[row, col] = _currentChipsBoard[row, col];
            break;
        }

    }

    /// <summary>
    /// Cells are only deleted, re-keyed or carried over; they never move, so BoardXY is not read
    /// here.
    /// </summary>
    void ProcessCells(int row, int col) {
        switch (Game.CellActions[row, col]) {
            case Game.CellAction.Delete:
                {
                    _nextCellsBoard[row, col] = null;
                    _currentCellsBoard[row, col].Hide();
                }

                break;


            case Game.CellAction.Replace:
                {
                    _nextCellsBoard[row, col] = _currentCellsBoard[row, col];
                    _currentCellsBoard[row, col].SetupForCell(Game.CellsBoard[row, col]);
                }

                break;

            default:
                _nextCellsBoard[row, col] = _currentCellsBoard[row, col];
                break;
        }

    }
}
