using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Does the engine's part for stage 8's match-3 window: builds the scene, opens the window, then
/// runs frames and moves the mouse as the lines on standard input say (screen pixels, origin at
/// the bottom left): "down X Y", "up X Y", "wait SECONDS".
/// </summary>
public static class Program
{
	public static void Main()
	{
		UnityEngine.Random.InitState(1);
		Singleton<GameStatesManager>.Instance.currentState = GameStatesManager.States.Stage8_Match3Minigame;
		GameObject window = null;
		Engine.Load(() => window = Scene.Match3());
		AssetManager.Instance.LoadScene("Stage8");
		Engine.Frame();
		Singleton<SceneManager>.Instance.ShowMiniGame(window);
		Engine.Run(0.1f);
		Print(window.GetComponent<Game>());

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			float[] numbers = Array.ConvertAll(words[1..], word => float.Parse(word, CultureInfo.InvariantCulture));
			if (words[0] == "down")
			{
				Engine.Press(numbers[0], numbers[1]);
				Engine.Frame();
			}
			else if (words[0] == "up")
			{
				Engine.Move(numbers[0], numbers[1]);
				Engine.Frame();
				Engine.Release(numbers[0], numbers[1]);
				Engine.Frame();
			}
			else if (words[0] == "wait")
			{
				Engine.Run(numbers[0]);
			}
			Console.WriteLine("> " + line.Trim());
			Print(window.GetComponent<Game>());
		}
	}

	/// <summary>
	/// The chip board, top row first: R, B, Y, G, P for the colours, lower case for a special
	/// chip, "." for an empty cell; then the game state.
	/// </summary>
	static void Print(Game game)
	{
		for (int row = game.RowCount - 1; row >= 0; row--)
		{
			string text = "";
			for (int col = 0; col < game.ColCount; col++)
			{
				Game.Chip chip = game.ChipsBoard[row, col];
				string color = (chip & Game.Chip.ColorPattern) == 0 ? "." : ((chip & Game.Chip.ColorPattern).ToString().Substring(0, 1));
				text += (chip & Game.Chip.ComboPattern) != 0 ? color.ToLower() : color;
			}
			Console.WriteLine(text);
		}
		Console.WriteLine("state: " + Singleton<GameStatesManager>.Instance.currentState);
	}
}
