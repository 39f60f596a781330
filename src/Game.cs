/*
 * Runs a match-three board. ChipsBoard holds each piece as colour and combo bit flags, CellsBoard
 * holds cover flags such as ice, chains and bubbles, and row 0 is the bottom. A swipe swaps two
 * pieces and keeps the swap only if it makes a run of three. The turn then moves through steps
 * that set ChipActions and BoardXY, store the next step in AfterAnimation and call Render:
 * ProcessMatches removes runs, FallDownChips and repeated FallDiagonalChips refill the board, and
 * CheckWin finishes the game or looks for cascades.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Game : Singleton<Game> {
	public delegate void NextAction();
	public delegate void CompleteAction();
	
	private bool _isHorizontalSwipe;

	/// <summary>
	/// Holds MatchState flags per cell and is rebuilt from scratch by FillMatches at the start of
	/// each ProcessMatches.
	/// </summary>
	private MatchState[,] _matchesBoard;
	public Chip[,] ChipsBoard;    
	public ChipAction[,] ChipActions;
	public int RowCount;
	public int ColCount;
	/// <summary>
	/// Records the cell a piece came from when it moves or is added; for a new piece, Row is
	/// RowCount or more, above the top row.
	/// </summary>
	public XY[,] BoardXY; 
	
	public Vector2 BasePoint;
	public float CellSize;

	public Cell[,] CellsBoard;
	public CellAction[,] CellActions;
		
	private GameRenderer _gameRenderer;
	public NextAction AfterAnimation;

	public int SwipeFromRow { get; private set; }
	public int SwipeFromCol { get; private set; }

	public int SwipeToRow { get; private set; }
	public int SwipeToCol { get; private set; }

	public GameObject TouchQuad;
	public GameObject bubble1Animation;
	public GameObject bubble2Animation;
	public CompleteAction OnComplete;

	/// <summary>
	/// A swipe sets this to false. It becomes true again only when a swipe is refused, a failed
	/// swap's step runs, or a turn ends with nothing removed.
	/// </summary>
	private bool UserInteractive { get; set; }
	
	private void Start() 
	{
		if (Application.platform != RuntimePlatform.WindowsEditor && 
		    Application.platform != RuntimePlatform.OSXEditor) 
		{
			Application.targetFrameRate = 60;	
		}
	
		BoardXY = new XY[RowCount, ColCount];
		
		UserInteractive = true;

		TouchQuad.GetComponent<GestureRecigniser>().OnTap   = OnTap;
		TouchQuad.GetComponent<GestureRecigniser>().OnSwipe = OnSwipe;
		
		_gameRenderer = gameObject.GetComponent<GameRenderer>();

		InitChipsBoard();
		InitCellsBoard();
	}
	
	private void InitChipsBoard()
	{
		ChipsBoard   = new Chip[RowCount, ColCount];
		ChipActions  = new ChipAction[RowCount, ColCount];
		_matchesBoard = new MatchState[RowCount, ColCount];
		
		for (int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				// Filling with Empty first means cells not yet generated never match a colour, so
				// CheckColor during generation only counts pieces already placed.
				ChipsBoard[row, col] = Chip.Empty;
			}
		}

		for (int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				do {
					int rand = UnityEngine.Random.Range(1, 6);
					// Integer Random.Range excludes its upper bound, so rand is 1 to 5 and the
					// piece is Red, Blue, Yellow, Green or Purple. The loop redraws until the new
					// piece is not in a run of three.
					ChipsBoard[row, col] = (Chip)(1 << rand);
				} while(CheckColor(row, col));

				BoardXY[row, col] = new XY();
			}
		}		
	}

	private void InitCellsBoard()
	{
		CellsBoard = new Cell[RowCount, ColCount];
		CellActions = new CellAction[RowCount, ColCount];

		for (int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				CellsBoard[row, col] = 0;
			}
		}

		// The two bottom rows start under Ice1, and cells (0,4) and (0,7) also carry Bubble; these
		// coordinates need at least two rows and eight columns.
		for (int row = 0; row < 2; row++) {
			for (int col = 0; col < ColCount; col++) {
				CellsBoard[row, col] = Cell.Ice1;
			}	
		}

		CellsBoard[0, 4] |= Cell.Bubble;
		CellsBoard[0, 7] |= Cell.Bubble;
	}

	private Chip ChipColor(int row, int col) 
	{
		var chip = ChipsBoard[row, col];
		if ((chip & Chip.Red) == Chip.Red) {
			return Chip.Red;
		}
		if ((chip & Chip.Blue) == Chip.Blue) {
			return Chip.Blue;
		}
		if ((chip & Chip.Yellow) == Chip.Yellow) {
			return Chip.Yellow;
		}
		if ((chip & Chip.Green) == Chip.Green) {
			return Chip.Green;
		}
		if ((chip & Chip.Purple) == Chip.Purple) {
			return Chip.Purple;
		}
		if ((chip & Chip.Orange) == Chip.Orange) {
			return Chip.Orange;
		}

		return Chip.Empty;
	}

	private bool IsPointInBoard(int x, int y) 
	{
		return x >= 0 && x < RowCount 
			&& y >= 0 && y < ColCount;
	}

	private bool IsSwipedPoint (int row, int col) 
	{
		return (row == SwipeFromRow && col == SwipeFromCol) || 
			(row == SwipeToRow && col == SwipeToCol);
	}
	
	private bool CheckColor(int row, int col) 
	{
		// True when the piece at (row, col) is in a run of three or more of its colour along its
		// column or its row.
		return CheckColorRun(row, col, -1, 0) || 
			CheckColorRun(row, col, 0, -1);
	}
	
	private bool CheckColorRun(int row, int col, int dx, int dy) 
	{
		// The first loop walks against the step to one cell past the run's end, the step back
		// lands on its last cell, and the second loop counts the whole run. Example: with reds at
		// rows 3 to 5, dx -1 and a start at row 4, the walk stops at 6, steps back to 5, then
		// counts 5, 4 and 3, so the result is true.
		var chipColor = ChipColor(row, col);
		
		while(IsPointInBoard(row, col)) 
		{
			if(ChipColor(row, col) == chipColor) {
				row -= dx;
				col -= dy;
			}
			else {
				break;
			}
		}
		
		row += dx;
		col += dy;
		
		int count = 0;
		while(IsPointInBoard(row, col)) 
		{
			if (ChipColor(row, col) == chipColor) {
				count++;
				row += dx;
				col += dy;
			}
			else {
				break;
			}
		}
		return count >= 3;
	}

	private void OnSwipe(int fromRow, int fromCol, int toRow, int toCol)
	{
		if (!UserInteractive) {
			return;
		}
		UserInteractive = false;

		if(RowCount > toRow && toRow >= 0 &&
		    ColCount > toCol && toCol >= 0) 
		{
			SwipeFromRow = fromRow; 
			SwipeFromCol = fromCol;
			SwipeToRow 	 = toRow;
			SwipeToCol 	 = toCol;

			// Covered cells and empty cells refuse the swipe, and input unlocks at once.
			if (((CellsBoard [SwipeFromRow, SwipeFromCol] & Cell.SetSwipeDecline) != 0) || 
				(CellsBoard [SwipeToRow, SwipeToCol] & Cell.SetSwipeDecline) != 0 || 
				(ChipColor(SwipeFromRow, SwipeFromCol) == Chip.Empty) || 
				(ChipColor(SwipeToRow, SwipeToCol) == Chip.Empty)) 
			{
				UserInteractive = true;
				return;
			}

			// The swap is made on the board first, so CheckColor tests the new layout. BoardXY
			// then records, for each of the two cells, the cell its new piece came from.
			SwapFishes(fromRow, fromCol, toRow, toCol);
			
			BoardXY[fromRow, fromCol].Row = toRow;
			BoardXY[fromRow, fromCol].Col = toCol;
			BoardXY[toRow, toCol].Row = fromRow;
			BoardXY[toRow, toCol].Col = fromCol;

			_isHorizontalSwipe = (fromRow == toRow); 

			// Only a run through one of the two swapped cells counts. Without one, the swap is
			// undone on the board, both pieces get Spin, and input unlocks after the animation.
			if (CheckColor(fromRow, fromCol) ||
			    CheckColor(toRow, toCol)) 
			{
				AfterAnimation = ProcessMatches;
				ChipActions [fromRow, fromCol] = ChipAction.Move;
				ChipActions [toRow, toCol] 	   = ChipAction.Move;	
			}
			else {				
				SwapFishes(fromRow, fromCol, toRow, toCol);
				AfterAnimation = () => UserInteractive = true;

				ChipActions[fromRow, fromCol] = ChipAction.Spin;
				ChipActions[toRow, toCol] 	  = ChipAction.Spin;	
			}

			_gameRenderer.Render();
		}
		else {
			// A swipe off the board's edge is refused and unlocks input, as a refused swap does.
			UserInteractive = true;
		}
	}

	private void OnTap(int row, int col) 
	{
	}

	private void SwapFishes(int row1, int col1, int row2, int col2) 
	{
		Chip tempFish = ChipsBoard[row1, col1];
		
		ChipsBoard[row1, col1] = ChipsBoard[row2, col2];
		ChipsBoard[row2, col2] = tempFish;
	}

	/// <summary>
	/// Each row is scanned left to right and each column bottom to top, so a cell in both a
	/// horizontal and a vertical run collects the flags of both.
	/// </summary>
	private void FillMatches()
	{
		for (int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				_matchesBoard[row, col] = MatchState.None;
			}
		}
		
		for (int row = 0; row < RowCount; row++) {
			CheckMatch(row, 0, 1, 0);
		}

		for (int col = 0; col < ColCount; col++) {
			CheckMatch(0, col, 0, 1);
		}
	}
	
	private void CheckMatch(int row, int col, int dx, int dy) 
	{
		// Run-length scan along one line. When the colour changes, the run that just ended is
		// flushed by its length: 3 as Delete, 4 as Match4 and 5 or more as Match5, H when dx is
		// set and V otherwise. Example: for R R R B, the flush at B has length 3 and marks the
		// three reds Delete.
		Chip chipColor = ChipColor(row, col);
		
		int length = 0;
		while(IsPointInBoard(row, col)) 
		{
			Chip color  = ChipColor(row, col);
			// An empty cell always ends the current run, so empty cells never form a match even
			// when several sit in a row.
			if (color != chipColor || color == Chip.Empty) {

				if (length == 3) {
					SetMatchBoard(row, col, dx, dy, length, MatchState.Delete);
				}

				if (length == 4) {
					SetMatchBoard(row, col, dx, dy, length, (dx != 0 ? MatchState.Match4H : MatchState.Match4V) | MatchState.Delete);		
				}

				if (length >= 5) {
					SetMatchBoard(row, col, dx, dy, length, (dx != 0 ? MatchState.Match5H : MatchState.Match5V) | MatchState.Delete);		
				}

				if(length >= 3) {
					SceneManager.Instance.GetSoundManager ().MakeFound1Sound ();
				}

				length = 0;
				chipColor = ChipColor(row, col);
			}
			length++;
			row += dy;
			col += dx;
		}
		
		if (length == 3) {
			SetMatchBoard(row, col, dx, dy, length, MatchState.Delete);
		}
		
		if (length == 4) {
			SetMatchBoard(row, col, dx, dy, length, (dx != 0 ? MatchState.Match4H : MatchState.Match4V) | MatchState.Delete);		
		}
		
		if (length >= 5) {
			SetMatchBoard(row, col, dx, dy, length, (dx != 0 ? MatchState.Match5H : MatchState.Match5V) | MatchState.Delete);		
		}

		if(length >= 3) {
			SceneManager.Instance.GetSoundManager ().MakeFound1Sound ();
		}
	}

	/// <summary>
	/// Takes the cell just after the run, steps back once and marks length cells going backwards. A
	/// run in columns 2 to 4 arrives with column 5 and marks 4, 3 and 2. Flags are ORed, so marks
	/// from the other direction are kept.
	/// </summary>
	private void SetMatchBoard(int row, int col, int dx, int dy, int length, MatchState state) 
	{
		row -= dy;
		col -= dx;
		for (; length > 0; length--, row -= dy, col -= dx) {
			_matchesBoard[row, col] |= state;
		}
	}

	/// <summary>
	/// Repeats until a pass finds no ComboConer piece in a deleted cell. This ends because each
	/// positive pass clears at least one ComboConer bit, and a blast that reaches another
	/// ComboConer piece sets it off in the same pass or a later one.
	/// </summary>
	private void ApplyCombos() {
		while (true) {
			bool result = false;
			
			result |= ApplyMatchCombos();
			if (result) {
				continue;
			}
			break;
		}
	}

	private bool ApplyMatchCombos() 
	{
		bool result = false;
		for (int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				if ((_matchesBoard[row, col] & MatchState.Delete) == MatchState.Delete && (ChipsBoard[row, col] & Chip.ComboConer) != Chip.Empty) {
					result = true;
					
					// The bit is cleared first so each piece fires once; the blast then marks the
					// 3 by 3 square around the piece, clipped at the board's edges.
					ChipsBoard[row, col] ^= ChipsBoard[row, col] & Chip.ComboConer;
					for (int x = row - 1; x <= row + 1; x++) {
						for (int y = col - 1; y <= col + 1; y++) {
							if (IsPointInBoard(x, y)) {
								_matchesBoard[x, y] |= MatchState.Delete;
							}
						}
					}
				}
			}
		}
		return result;
	}

	private bool ApplyMatch4Combos()
	{
		bool result = false;
		for (int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				if ((_matchesBoard[row, col] & MatchState.Delete) == MatchState.Delete && (ChipsBoard[row, col] & Chip.Combo4) != Chip.Empty) {
					result = true;

					int x = ((ChipsBoard[row, col] & Chip.Combo4H) != Chip.Empty) ?
						(row) : (0);
					int y = ((ChipsBoard[row, col] & Chip.Combo4V) != Chip.Empty) ?
						(col) : (0);

					int dx = ((ChipsBoard[row, col] & Chip.Combo4H) != Chip.Empty) ? 
						(1) : (0);
					int dy = ((ChipsBoard[row, col] & Chip.Combo4V) != Chip.Empty) ? 
						(1) : (0);

					ChipsBoard[row, col] ^= ChipsBoard[row, col] & Chip.Combo4;
					while(IsPointInBoard(x, y)) 
					{
						_matchesBoard[x, y] |=  MatchState.Delete;
						x += dy;
						y += dx;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// ProcessIce returns true when the cell's own ice took the hit. Otherwise it has already
	/// damaged the neighbouring ice, and Jelly is tried.
	/// </summary>
	private void ProcessDeleteDependEvents()
	{
		for(int row = 0; row < RowCount; row++)
		{
			for(int col = 0; col < ColCount; col++)
			{
				if((_matchesBoard[row, col] & MatchState.Delete) == MatchState.Delete)
				{
					bool wasAnyEvent = ProcessIce(row, col);
					if(!wasAnyEvent)
					{
						ProcessJelly(row, col);
					}
				}
			}
		}
	}

	private bool ProcessIce(int row, int col)
	{
		// Ice2 breaks completely. Every cell flag is cleared, including Bubble, and the Delete
		// mark is removed, so the piece in the cell survives the match.
		if((CellsBoard[row, col] & Cell.Ice2) == Cell.Ice2) {
			CellsBoard[row, col] = 0;
			CellActions[row, col] = CellAction.Delete;
			_matchesBoard [row, col] ^= MatchState.Delete;
			(SceneManager.Instance.GetSoundManager () as SoundManager8).MakeIceSound ();
			return true;
		}

		// Ice1 cracks to Ice2 and also spares the piece, so Ice1 takes two hits to clear. For the
		// bubble cells, that second hit is what removes Bubble.
		if((CellsBoard[row, col] & Cell.Ice1) == Cell.Ice1) {
			CellsBoard[row, col] ^= Cell.Ice1;
			CellsBoard[row, col] |= Cell.Ice2;
			CellActions [row, col] = CellAction.Replace;
			_matchesBoard [row, col] ^= MatchState.Delete;
			(SceneManager.Instance.GetSoundManager () as SoundManager8).MakeIceSound ();
			return true;
		}
		ProcessRoundIce(row -1, col);
		ProcessRoundIce(row +1, col);
		ProcessRoundIce(row, col -1);
		ProcessRoundIce(row, col +1);
		return false;
	}

	private void ProcessRoundIce(int row, int col)
	{
		// The checks run in order, so one call takes a neighbour a single step: Ice2 to nothing,
		// or Ice1 to Ice2. Two deleted cells beside the same Ice1 cell in one pass take it from
		// Ice1 to cleared.
		if(IsPointInBoard(row, col) && (CellsBoard[row, col] & Cell.Ice2) == Cell.Ice2) {
			CellsBoard[row, col] = 0;
			CellActions[row, col] = CellAction.Delete;
			(SceneManager.Instance.GetSoundManager () as SoundManager8).MakeIceSound ();
		}
		if(IsPointInBoard(row, col) && (CellsBoard[row, col] & Cell.Ice1) == Cell.Ice1) {
			CellsBoard[row, col] ^= Cell.Ice1;
			CellsBoard[row, col] |= Cell.Ice2;
			CellActions [row, col] = CellAction.Replace;
			(SceneManager.Instance.GetSoundManager () as SoundManager8).MakeIceSound ();
		}
	}

	private bool ProcessJelly(int row, int col)
	{
		if((CellsBoard[row, col] & Cell.Jelly) == Cell.Jelly)
		{
			CellsBoard[row, col] ^= Cell.Jelly;		
			(SceneManager.Instance.GetSoundManager () as SoundManager8).MakeIceSound ();
			return true;
		}
		return false;
	}

	private void DetectNewCombos()
	{
		DetectMatchCombos();
	}

	/// <summary>
	/// For each run of four or more, walks along it from its first scanned cell and clears its
	/// long-match flags, so the rest of that run is skipped later in the scan. The swiped cell in
	/// the run gets MatchConer, or the first cell if the swipe is not in the run. Example: four
	/// reds in columns 1 to 4 after a swipe to column 3 give column 3 MatchConer.
	/// </summary>
	private void DetectMatchCombos()
	{
		for(int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				if((_matchesBoard[row, col] & MatchState.LongMatch) != 0) {
					if((_matchesBoard[row, col] & MatchState.HorizontalLongMatch) != 0) {
						DetectMatchCombos(row, col, 1, 0, MatchState.LongMatch);
					}
					else {
						DetectMatchCombos(row, col, 0, 1, MatchState.LongMatch);
					}
				}
			}
		}
	}

	private void DetectMatchCombos(int row, int col, int dx, int dy, MatchState state)
	{
		int x = row, y = col;
		bool isSwipedMatch = false;
		for(;IsPointInBoard(x, y) && (_matchesBoard[x, y] & state) != 0; x += dy, y += dx) {
			if (IsSwipedPoint(x, y)) {
				isSwipedMatch = true;
				_matchesBoard[x, y] |= MatchState.MatchConer;
			}
			_matchesBoard[x, y] &= ~(_matchesBoard[x, y] & state);
		}

		if (!isSwipedMatch) {
			_matchesBoard[row, col] |= MatchState.MatchConer;

		}
	}

	private void DetectMatch4Combos()
	{
		for(int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				if((_matchesBoard[row, col] & MatchState.Match4H) == MatchState.Match4H) {
					DetectMatch4Combos(row, col, 1, 0, MatchState.Match4H);					
				}
				if((_matchesBoard[row, col] & MatchState.Match4V) == MatchState.Match4V) {
					DetectMatch4Combos(row, col, 0, 1, MatchState.Match4V);					
				}
			}
		}
	}

	private void DetectMatch4Combos(int row, int col, int dx, int dy, MatchState state)
	{
		int x = row, y = col;
		bool isSwipedMatch = false;
		for(;IsPointInBoard(x, y) && (_matchesBoard[x, y] & state) == state; x += dy, y += dx) {
			if (IsSwipedPoint(x, y)) {
				isSwipedMatch = true;
				_matchesBoard[x, y] |= GetMatchComboForState(state, _isHorizontalSwipe);
			}
			_matchesBoard[x, y] ^= state;
		}

		if (!isSwipedMatch) {
			_matchesBoard[row, col] |= GetMatchComboForState(state, !(dx == 0));
		}
	}

	private MatchState GetMatchComboForState(MatchState state, bool isHorizontal) {
		switch (state) {
		case MatchState.Match4H:
		case MatchState.Match4V:
			return isHorizontal ? MatchState.Match4HCombo : MatchState.Match4VCombo;
		case MatchState.Match5H:
		case MatchState.Match5V:
			return isHorizontal ? MatchState.Match5HCombo : MatchState.Match5VCombo;
		default:
			Debug.Log("GetMatchComboForState error");
			return MatchState.Delete;
		}
	}

	private void ProcessMatches() 
	{	
		FillMatches();
		ApplyCombos();
		ProcessDeleteDependEvents();
		DetectNewCombos();
			
		SwipeToRow   = SwipeToCol = SwipeFromRow = SwipeFromCol = -1;
		bool noMatches = true;
		
		for (int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				// A combo cell keeps its colour and gains the combo bit instead of being removed,
				// and MatchConer becomes ComboConer.
				if ((_matchesBoard[row, col] & MatchState.NewCombo) != MatchState.None) {
					ChipsBoard[row, col] = ChipsBoard[row, col] & Chip.ColorPattern 
						| GetCellComboForMatchState(_matchesBoard[row, col] & MatchState.NewCombo);
					ChipActions[row, col] = ChipAction.Replace;
				}
				else if ((_matchesBoard[row, col] & MatchState.Delete) == MatchState.Delete) {
					// Only emptied cells count here, so when ice absorbed every hit the turn ends
					// and input unlocks.
					noMatches = false;

					ChipsBoard[row, col] = Chip.Empty;
					ChipActions[row, col] = ChipAction.Delete;
				}
			}
		}

		if (noMatches) {
			UserInteractive = true;
		} else {			
			AfterAnimation = FallDownChips;
			_gameRenderer.Render ();
		}
	}

	private Chip GetCellComboForMatchState(MatchState state)
	{
		switch(state) {
		case MatchState.Match4HCombo:
			return Chip.Combo4H;
		case MatchState.Match4VCombo:
			return Chip.Combo4V;
		case MatchState.Match5VCombo:
			return Chip.Bomb;
		case MatchState.MatchConer:
			return Chip.ComboConer;
		default:
			Debug.Log("GetCellComboForMatchState error");
			return Chip.Empty;
		}
	}

	/// <summary>
	/// Pieces shift to lower rows and new ones are added at the top. In each column, removeCount
	/// counts empty cells since the last blocked cell, and each piece above a gap drops by that
	/// count. Example: a four-row column with Empty, Empty, Red, Blue from row 0 up moves Red to
	/// row 0 and Blue to row 1, then AddNewChips fills rows 2 and 3.
	/// </summary>
	private void FallDownChips() 
	{
		bool result = false;
		for (int col = 0; col < ColCount; col++) 
		{
			bool delete = false;
			int removeCount = 0;
			for (int row = 0; row < RowCount; row++) 
			{
				// A blocked cell resets the count, so pieces never fall through ice, chains or
				// bubbles; gaps below a blocker are left for FallDiagonalChips.
				if ((CellsBoard [row, col] & Cell.SetSwipeDecline) != 0) {
					removeCount = 0;
					delete = false;
				}
				else if (ChipColor(row, col) == Chip.Empty) {
					delete = true;
					removeCount++;
				}
				else if (delete) {
					ShiftCell(row, col, removeCount);
					result = true;
				}
			}

			if (removeCount != 0) {
				result = true;
			}

			AddNewChips(col, removeCount);
		}
		
		if (result) {
			AfterAnimation = FallDiagonalChips;
			_gameRenderer.Render();
		}
		else {
			FallDiagonalChips();
		}
	}

	private void ShiftCell(int row, int col, int delta) 
	{
		ChipsBoard[row-delta, col] = ChipsBoard[row, col];
		ChipsBoard[row, col] 	   = Chip.Empty;
		ChipActions[row-delta, col] = ChipAction.Move;
		BoardXY[row-delta, col].Row = row;
		BoardXY[row-delta, col].Col = col;
	}

	private void AddNewChips(int col, int delta) 
	{
		// New pieces get origins RowCount, RowCount+1 and so on, in the same order as their cells:
		// with delta 2 on nine rows, cells 7 and 8 get origins 9 and 10.
		for (int row = 0; row < delta; row++) {

			int rand = UnityEngine.Random.Range(1, 6);
			ChipsBoard[row + (RowCount - delta), col] = (Chip)(1 << rand);

			ChipActions[row + (RowCount - delta), col] = ChipAction.Add;
			BoardXY[row + (RowCount - delta), col].Row = RowCount + row;
			BoardXY[row + (RowCount - delta), col].Col = col;
		}	
	}

	/// <summary>
	/// Each pass moves pieces one step: into empty cells under blockers from a diagonal above, then
	/// straight down one row, then new pieces into empty top cells. Passes repeat after each render
	/// until a pass changes nothing, and then CheckWin runs.
	/// </summary>
	private void FallDiagonalChips() 
	{
		bool result = false;
		// only diagonal
		for(int row = 0; row < RowCount; row++)
		{
			for(int col = 0; col < ColCount; col++)
			{
				if((CellsBoard[row, col] & Cell.SetSwipeDecline) != 0)
				{
					// Walks down the column under the blocker through empty unblocked cells. It
					// fills the first cell whose upper-left or upper-right neighbour (tried in
					// that order) has a movable piece, then stops.
					for (int diagRow = row-1; diagRow >= 0; diagRow--) {
						if ((CellsBoard[diagRow, col] & Cell.SetSwipeDecline) != 0 || ChipColor (diagRow, col) != Chip.Empty) {
							break;
						}
						if (ShiftDiagonalChip (diagRow + 1, col - 1, diagRow, col)) {
							result = true;
							break;
						}
						if (ShiftDiagonalChip (diagRow + 1, col + 1, diagRow, col)) {
							result = true;
							break;
						}
					}
				}
			}
		}
		// from down to up
		for(int row = 0; row < RowCount; row++) {
			for (int col = 0; col < ColCount; col++) {
				// Rows are scanned bottom up, so a piece dropped into row r-1 is not visited again
				// in this pass.
				if ((CellsBoard [row, col] & Cell.SetSwipeDecline) == 0 && ChipColor (row, col) != Chip.Empty) {
					if (ShiftDownChip (row, col, row-1, col)) {
						result = true;
					}
				}
			}
		}

		for (int col = 0; col < ColCount; col++) {
			if ((CellsBoard [RowCount - 1, col] & Cell.SetSwipeDecline) == 0 && ChipColor (RowCount - 1, col) == Chip.Empty) {
				int rand = UnityEngine.Random.Range(1, 6);
				ChipsBoard[RowCount - 1, col] = (Chip)(1 << rand);
				ChipActions[RowCount - 1, col] = ChipAction.Add;
				BoardXY[RowCount - 1, col].Row = RowCount;
				BoardXY[RowCount - 1, col].Col = col;
				result = true;
			}
		}
		
		if(result) {
			AfterAnimation = FallDiagonalChips;
			_gameRenderer.Render();
		}
		else {
			CheckWin();
		}
	}

	private bool ShiftDownChip(int fromRow, int fromCol, int toRow, int toCol){
		if (IsPointInBoard (toRow, toCol) && ChipColor (toRow, toCol) == Chip.Empty && (CellsBoard[toRow, toCol] & Cell.SetSwipeDecline) == 0
			&& ChipActions [fromRow, fromCol] != ChipAction.Move) {
			ShiftChip (fromRow, fromCol, toRow, toCol);
			return true;
		}
		return false;
	}

	private bool ShiftDiagonalChip(int fromRow, int fromCol, int toRow, int toCol){
		if (IsPointInBoard (fromRow, fromCol) && (CellsBoard[fromRow, fromCol] & Cell.SetSwipeDecline) == 0
			&& ChipColor (fromRow, fromCol) != Chip.Empty && ChipActions [fromRow, fromCol] != ChipAction.Move) {
			ShiftChip (fromRow, fromCol, toRow, toCol);
			return true;
		}
		return false;
	}

	private void ShiftChip(int fromRow, int fromCol, int toRow, int toCol) {
		ChipsBoard[toRow, toCol] = ChipsBoard[fromRow, fromCol];
		ChipsBoard[fromRow, fromCol] = Chip.Empty;
		ChipActions[toRow, toCol] = ChipAction.Move;
		BoardXY[toRow, toCol].Row = fromRow;
		BoardXY[toRow, toCol].Col = fromCol;
	}

	private bool balloon1Processed = false;
	private bool balloon2Processed = false;
	
	private void CheckWin()
	{
		// A bubble counts as freed once its cell has lost the Bubble flag, which only happens when
		// ProcessIce or ProcessRoundIce clears the cell from Ice2. The processed flags make each
		// animation and sound play once.
		if (!balloon1Processed && (CellsBoard [0, 4] & Cell.Bubble) == 0) {
			bubble1Animation.SetActive (true);
			bubble1Animation.GetComponent <Animator> ().SetBool ("active", true);
			(SceneManager.Instance.GetSoundManager () as SoundManager8).MakeBubbleSound ();
			balloon1Processed = true;
		}
		if (!balloon2Processed && (CellsBoard [0, 7] & Cell.Bubble) == 0) {
			bubble2Animation.SetActive (true);
			bubble2Animation.GetComponent <Animator> ().SetBool ("active", true);
			(SceneManager.Instance.GetSoundManager () as SoundManager8).MakeBubbleSound ();
			balloon2Processed = true;
		}
		if (balloon1Processed && balloon2Processed) {
			// With both bubbles freed, OnComplete runs and input stays locked. Otherwise
			// ProcessMatches looks for cascades made by the fall and ends the turn when there are
			// none.
			OnComplete();
		}
		else {
			ProcessMatches ();
		}
	}

	private void LogBoard () {
		Debug.Log("+++++++++++++");
		for (int i = 0; i < RowCount; i++) {
			Debug.Log (string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}", 
			                         ChipsBoard[i, 0], ChipsBoard[i, 1], ChipsBoard[i, 2], ChipsBoard[i, 3], ChipsBoard[i, 4],ChipsBoard[i, 5], ChipsBoard[i, 6], ChipsBoard[i, 7], ChipsBoard[i, 8], ChipsBoard[i, 9]));
		}
	}

	[FlagsAttribute]
	public enum Chip 
	{	
		Empty        = 0,
		
		Red          = 1 << 1,
		Blue         = 1 << 2,
		Yellow       = 1 << 3,
		Green        = 1 << 4,
		Purple       = 1 << 5,
		Orange       = 1 << 6,
		
		Combo4H      = 1 << 7,
		Combo4V      = 1 << 8,
		ComboConer   = 1 << 9,
		Bomb         = 1 << 10,

		ComboPattern = Combo4H | Combo4V | ComboConer | Bomb,
		ColorPattern = Orange | Purple | Green | Yellow | Blue | Red,
		Combo4       = Combo4H | Combo4V,
	}

	/// <summary>
	/// Cells with any SetSwipeDecline bit refuse swipes, and pieces do not fall through them.
	/// </summary>
	[FlagsAttribute]
	public enum Cell
	{
		Jelly                = 1 << 0,
		Jelly2               = 1 << 1,
		Ice1                 = 1 << 2,
		Ice2                 = 1 << 3,
		Chains				 = 1 << 4,
		Bubble				 = 1 << 5,

		SetSwipeDecline 	 = Ice1 | Ice2 | Chains | Bubble,
		SetMoveDecline       = Ice1 | Ice2 | Chains | Bubble,
		SetIce               = Ice1 | Ice2,
	}
	[FlagsAttribute]
	public enum MatchState 
	{
		None        = 0,
		
		Delete      = 1 << 1,
		Match4H     = 1 << 2,
		Match4V     = 1 << 3,
		Match4HCombo= 1 << 4,
		Match4VCombo= 1 << 5,
		Match5H     = 1 << 6,
		Match5V     = 1 << 7,
		Match5HCombo= 1 << 8,
		Match5VCombo= 1 << 9,
		MatchConer	= 1 << 10,
		
		Match4      = Match4H | Match4V,
		Match5      = Match5H | Match5V,
		HorizontalLongMatch = Match4H | Match5H,	
		LongMatch	= Match4 | Match5,

		NewCombo    = Match4HCombo | Match4VCombo | Match5HCombo | Match5VCombo | MatchConer
	}

	[FlagsAttribute]
	public enum CellAction 
	{
		Empty    	 = 0,
		Delete	 	 = 1 << 1,
		Replace 	 = 1 << 2,
	}

	/// <summary>
	/// Holds the per-cell action of the current step, written before Render; Move and Add come with
	/// an origin in BoardXY.
	/// </summary>
	[FlagsAttribute]
	public enum ChipAction 
	{
		Empty    	 = 0,
		Delete	 	 = 1 << 1,
		Move	 	 = 1 << 2,
		Spin	 	 = 1 << 3,
		Add	 		 = 1 << 4,
		Replace		 = 1 << 5,
	}
}


public class XY
{
    public int Col;
	public int Row;
}

class MatchPrecessing
{
    public virtual void ProcessMatchCell()
    {

    }
}

class Match3Precessing : MatchPrecessing
{
    public override void ProcessMatchCell()
    {
        base.ProcessMatchCell();
    }
}
