/*
 * Shared mutable gameplay state: current state, cursor and selection, data for the ball in flight,
 * the board grid with null for empty squares, the dealing animation, the shared grow and shrink
 * size, statistics, score and multiplier.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TorveFen {
	static partial class Gameplay {
		public static EGameplayState GameplayState;

		public static Point CursorSquare;
		/// <summary>
		/// Null when no ball is selected.
		/// </summary>
		public static Point? SelectedSquare;

		// Moving ball
		public static int BallMovingNextPathSquareIndex;
		public static CBall BallMoving;
		public static Point BallMovingCurrentPixel;
		/// <summary>
		/// Null when there is no valid path or no move is in progress.
		/// </summary>
		public static List<Point> PathSquares;

		// Board balls
		public static CBall[,] BoardBalls;

		public static int DealingSquaresCurrentFrame;
		public static List<SOriginDestinationVector> DealingSquaresVectors;

		// Ball growing/shrinking
		public static int BallsSize;

        // Statistics
        public static int Stats_TotalLines, Stats_TotalBalls, Stats_TotalMoves, Stats_HighestCombo, Stats_HighestScoringMove;

		// Score
		public static int Score, Multiplier;
	}
}
