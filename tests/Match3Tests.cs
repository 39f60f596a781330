/*
 * Plays the match-3 window with real swipes and reads its boards. Open must run first: it sets the
 * state, loads and shows the window, and keeps its Game in the game field that every helper reads.
 * MakesLine, through Color, finds a swap that scores. The private UserInteractive flag, read by
 * reflection, shows when the board takes input again.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class Match3Tests : SceneTest
{
	Game game;

	void Open()
	{
		States.currentState = GameStatesManager.States.Stage8_Match3Minigame;
		GameObject window = null;
		Engine.Load(() => window = global::Scene.Match3());
		Engine.Frame();
		Scene.ShowMiniGame(window);
		Engine.Frame();
		game = window.GetComponent<Game>();
	}

	void Swipe(int row, int col, int toRow, int toCol)
	{
		// Cells are 0.6 apart, with row 0, column 0 at (2.4, 0.6), so row 2, column 3 is (4.2,
		// 1.8). The drag covers half a cell toward the target, so a target column of -1 drags left
		// off the board's edge.
		Vector2 from = new Vector2(2.4f + col * 0.6f, 0.6f + row * 0.6f);
		Drag(from, from + new Vector2(toCol - col, toRow - row) * 0.3f, 2);
	}

	bool UserInteractive { get { return (bool)typeof(Game).GetProperty("UserInteractive", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game); } }

	/// <summary>
	/// Masking with ColorPattern lets two chips compare equal by colour whatever other flag bits
	/// they carry.
	/// </summary>
	Game.Chip Color(int row, int col) { return game.ChipsBoard[row, col] & Game.Chip.ColorPattern; }

	bool MakesLine(int row, int col)
	{
		// Both counts start at 1 for the cell itself. Each loop walks outward on the 10 by 10
		// board until the colour changes, so a cell with one match on each side gives across 3.
		int across = 1, down = 1;
		for (int c = col + 1; c < 10 && Color(row, c) == Color(row, col); c++) across++;
		for (int c = col - 1; c >= 0 && Color(row, c) == Color(row, col); c--) across++;
		for (int r = row + 1; r < 10 && Color(r, col) == Color(row, col); r++) down++;
		for (int r = row - 1; r >= 0 && Color(r, col) == Color(row, col); r--) down++;
		return across >= 3 || down >= 3;
	}

	[Fact]
	public void ASwipeThatMakesALineClearsItCracksTheIceAndRefillsTheBoard()
	{
		Open();
		// a swap on row 2, just above the ice, that makes a line of three there
		int col = 0;
		// Each neighbour pair on row 2 is swapped, tested and swapped back, so the board is left
		// unchanged. col stops at the first pair that would make a line, or reaches 9 when none
		// does.
		for (; col < 9; col++)
		{
			Game.Chip a = game.ChipsBoard[2, col], b = game.ChipsBoard[2, col + 1];
			game.ChipsBoard[2, col] = b;
			game.ChipsBoard[2, col + 1] = a;
			bool line = MakesLine(2, col) || MakesLine(2, col + 1);
			game.ChipsBoard[2, col] = a;
			game.ChipsBoard[2, col + 1] = b;
			if (line) break;
		}
		Assert.True(col < 9);

		Swipe(2, col, 2, col + 1);
		Assert.False(UserInteractive);
		Engine.Run(5);

		Assert.True(UserInteractive);
		int cracked = 0;
		for (int c = 0; c < 10; c++)
		{
			for (int r = 0; r < 10; r++)
			{
				// Rows 0 and 1 start iced, and a cell there whose Ice1 flag has gone counts as
				// cracked. Every cell must hold a colour once the refill is done.
				if (r < 2 && (game.CellsBoard[r, c] & Game.Cell.Ice1) == 0) cracked++;
				Assert.NotEqual(Game.Chip.Empty, Color(r, c));
			}
		}
		Assert.True(cracked >= 1);
		// the chips drawn are the board's chips, one a cell
		Assert.Equal(100, game.gameObject.GetComponentsInChildren<Chip>(false).Length);
	}

	[Fact]
	public void IceAndTheBoardsEdgeRefuseASwipeAndLeaveTheBoardAsItWas()
	{
		Open();
		Game.Chip[,] before = (Game.Chip[,])game.ChipsBoard.Clone();
		Swipe(1, 3, 2, 3);
		Engine.Run(1);
		Assert.Equal(before, game.ChipsBoard);
		Assert.True(UserInteractive);

		Swipe(0, 0, 0, -1);
		Engine.Run(1);
		Assert.Equal(before, game.ChipsBoard);
		Assert.True(UserInteractive);
	}
}
