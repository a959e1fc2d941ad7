/*
 * Resets gameplay state. Initialize sets NoGame so Draw and update do nothing. StartNewGame clears
 * score, multiplier, statistics, board, texts, selection and path, puts the cursor at (4, 4),
 * builds the dealing animation and switches to DealingSquares, whose update later places the first
 * balls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TorveFen {
	static partial class Gameplay {
		public static void Initialize() {
			GameplayState = EGameplayState.NoGame;
		}

        public static void StartNewGame() {
            // Variable initialization
            Multiplier = 1;
            Score = 0;

            // Statistics initialization
            Stats_TotalLines = 0;
            Stats_TotalBalls = 0;
            Stats_TotalMoves = 0;
            // The highest combo starts at 1 to match the base multiplier.
            Stats_HighestCombo = 1;
            Stats_HighestScoringMove = 0;

            // Board clear
            Gameplay.BoardBalls = new CBall[Constants.BoardSize, Constants.BoardSize];
            Gameplay.MovingTexts.Clear();
            Gameplay.CursorSquare = new Point(4, 4);
            Gameplay.SelectedSquare = null;
            Gameplay.PathSquares = null;

            // Dealing squares
            Gameplay.CreateDealingSquares();
            Gameplay.GameplayState = EGameplayState.DealingSquares;

            GC.Collect();
            // Resetting the game clock after the collection keeps the time spent here from
            // counting as elapsed time in the next update.
            Globals.GameInstance.ResetElapsedTime();
        }
	}
}
