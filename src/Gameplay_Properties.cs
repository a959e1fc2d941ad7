/*
 * Shared collections and derived values for the preview queue, newly placed squares, floating
 * texts and cursor animation, used across the gameplay partial files.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TorveFen {
	static partial class Gameplay {

		public static int TrialMovements {
			// The trial limit counts the same moves as the statistics.
			get { return Stats_TotalMoves; }
		}

        public static double CursorAnimationAngle = 0;

        /// <summary>
        /// Filled by PutNextBalls and read by UpdateBallsGrowing to check for lines made by the
        /// newly placed balls.
        /// </summary>
        public static List<Point> LastPutBallsSquares = new List<Point>();
        public static List<CBall> NextBalls = new List<CBall>();
        public static List<CMovingText> MovingTexts = new List<CMovingText>();
	}
}
