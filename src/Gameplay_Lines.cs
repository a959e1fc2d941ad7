/*
 * Game rules for the board: coordinate checks, the path from the selected ball to the cursor, line
 * detection with scoring, and game-over detection. CheckForLines looks along four axes through one
 * square. Each Check*Line method first counts the run (shrink false); when the run reaches
 * MinBallsPerLine it calls itself with shrink true to mark those balls Shrinking. A scoring check
 * adds PointsPerBalls times Multiplier to Score, updates statistics, adds a floating text, raises
 * Multiplier and starts the shrinking animation. CheckGameOver opens the game-over menu once no
 * square is empty.
 */
using Microsoft.Xna.Framework;

namespace TorveFen {
	static partial class Gameplay {
        // Returns if a coordinate is inside the board
        public static bool IsValidCoordinate(int c) {
            // Valid range is 0 through BoardSize - 1 inclusive.
            if ((c >= 0) && (c <= Constants.BoardSize - 1)) {
                return true;
            }
            return false;
        }

        public static bool IsValidCoordinate(int x, int y) {
            return IsValidCoordinate(x) && IsValidCoordinate(y);
        }

        public static void FindPath() {
            if (SelectedSquare != null) {
                // A path is searched only when a ball is selected and the cursor is on an empty
                // square. Any exception from the search is treated as no path, and a null
                // PathSquares means no path in every branch.
                if (BoardBalls[CursorSquare.X, CursorSquare.Y] == null) {
                    try {
                        PathSquares = PathFinding.FindPath(BoardBalls,
                            new Point(SelectedSquare.Value.X, SelectedSquare.Value.Y),
                            new Point(CursorSquare.X, CursorSquare.Y));
                    }
                    catch {
                        PathSquares = null;
                    }
                }
                else {
                    PathSquares = null;
                }
            }
            else {
                PathSquares = null;
            }
        }

        /// <summary>
        /// Linear scan of the path; the path stays short, so a scan per square per frame is enough.
        /// </summary>
        public static bool PathContainsXY(int x, int y) {
            if (PathSquares == null) {
                return false;
            }

            foreach (Point square in PathSquares) {
                if ((square.X == x) && (square.Y == y)) {
                    return true;
                }
            }

            return false;
        }

		/// <summary>
		/// Runs of 5 or fewer score 10. Each extra ball adds 2 + 4 × (balls - 6) to the previous
		/// value: 6 → 10 + 2 = 12, 7 → 12 + 2 + 4 = 18, 8 → 18 + 2 + 8 = 28.
		/// </summary>
		public static int PointsPerBalls(int balls) {
			if (balls <= 5) {
				return 10;
			}

			return PointsPerBalls(balls - 1) + 2 + 4 * (balls - 6);
		}

        public static bool CheckForLines(Point startSquare) {
            int linesFound = 0;

            // All four checks run, and each one marks its own line when that line is long enough.
            // A mark set by an earlier axis does not stop later axes, because only neighbours'
            // states are checked and not the start ball's state, so crossing lines both count.
            int hLen = CheckHorizontalLine(startSquare, false);
            int vLen = CheckVerticalLine(startSquare, false);
            int d1Len = CheckDiagonal1Line(startSquare, false);
            int d2Len = CheckDiagonal2Line(startSquare, false);

            // The start ball is counted once, and each qualifying line adds only its other balls:
            // a horizontal run of 5 crossing a vertical run of 5 gives 1 + 4 + 4 = 9 balls and 2
            // lines.
            int ballsFound = 1;

            // Add lines to linesFound and balls to ballsFound
            if (hLen >= Constants.MinBallsPerLine) {
                linesFound += 1;
                ballsFound += hLen - 1;
            }

            if (vLen >= Constants.MinBallsPerLine) {
                linesFound += 1;
                ballsFound += vLen - 1;
            }

            if (d1Len >= Constants.MinBallsPerLine) {
                linesFound += 1;
                ballsFound += d1Len - 1;
            }

            if (d2Len >= Constants.MinBallsPerLine) {
                linesFound += 1;
                ballsFound += d2Len - 1;
            }

            // If there are lines, transition to Shrinking State
            if (linesFound > 0) {
                // The floating text gets the points before the multiplier and the multiplier
                // itself, while Score gets the product.
                int points = PointsPerBalls(ballsFound);
                int totalPoints = points * Multiplier;

                Score += totalPoints;
                Stats_TotalLines += linesFound;
                Stats_TotalBalls += ballsFound;
                if (totalPoints > Stats_HighestScoringMove) {
                    Stats_HighestScoringMove = totalPoints;
                }
                if (Multiplier > Stats_HighestCombo) {
                    Stats_HighestCombo = Multiplier;
                }

                MovingTexts.Add(new CMovingText(points, Multiplier, startSquare));
                // Multiplier keeps growing with each scoring check until UpdateBallsGrowing resets
                // it.
                Multiplier += 1;
                // Shrinking starts at full size 32; UpdateBallsShrinking counts down and removes
                // the marked balls at 0.
                BallsSize = 32;
                GameplayState = EGameplayState.BallsShrinking;
                Sounds.PlayBallsShrinking();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts same-coloured Normal balls to the right of the start square, then to the left.
        /// The start square must hold a ball, because its Color is read as soon as a neighbouring
        /// ball is found.
        /// </summary>
        public static int CheckHorizontalLine(Point startSquare, bool shrink) {
            int len = 1;
            CBall initialBall = BoardBalls[startSquare.X, startSquare.Y];

            for (int x = startSquare.X + 1; x < Constants.BoardSize; x++) {
                CBall currentBall = BoardBalls[x, startSquare.Y];
                // A run ends at the first empty square, different colour, or ball that is still
                // growing or already shrinking.
                if ((currentBall == null) ||
                    (currentBall.Color != initialBall.Color) ||
                    (currentBall.State != EBallState.Normal)) {
                    break;
                }

                len += 1;
                if (shrink) {
                    currentBall.State = EBallState.Shrinking;
                }
            }

            for (int x = startSquare.X - 1; x >= 0; x--) {
                CBall currentBall = BoardBalls[x, startSquare.Y];
                if ((currentBall == null) ||
                    (currentBall.Color != initialBall.Color) ||
                    (currentBall.State != EBallState.Normal)) {
                    break;
                }

                len += 1;
                if (shrink) {
                    currentBall.State = EBallState.Shrinking;
                }
            }

            // In the marking pass the start ball is marked last. Marking never changes what is
            // scanned, because each direction moves away from balls that are already marked.
            if (shrink) {
                initialBall.State = EBallState.Shrinking;
            }
            else {
                // The counting pass starts the marking pass; nothing changes between the two
                // passes, so both find the same run.
                if (len >= Constants.MinBallsPerLine) {
                    CheckHorizontalLine(startSquare, true);
                }
            }

            return len;
        }

        /// <summary>
        /// Same two-pass count and mark as the horizontal check, along the column: first downward
        /// (increasing y), then upward.
        /// </summary>
        public static int CheckVerticalLine(Point startSquare, bool shrink) {
            int len = 1;
            CBall initialBall = BoardBalls[startSquare.X, startSquare.Y];

            for (int y = startSquare.Y + 1; y < Constants.BoardSize; y++) {
                CBall currentBall = BoardBalls[startSquare.X, y];
                if ((currentBall == null) ||
                    (currentBall.Color != initialBall.Color) ||
                    (currentBall.State != EBallState.Normal)) {
                    break;
                }

                len += 1;
                if (shrink) {
                    currentBall.State = EBallState.Shrinking;
                }
            }

            for (int y = startSquare.Y - 1; y >= 0; y--) {
                CBall currentBall = BoardBalls[startSquare.X, y];
                if ((currentBall == null) ||
                    (currentBall.Color != initialBall.Color) ||
                    (currentBall.State != EBallState.Normal)) {
                    break;
                }

                len += 1;
                if (shrink) {
                    currentBall.State = EBallState.Shrinking;
                }
            }

            if (shrink) {
                initialBall.State = EBallState.Shrinking;
            }
            else {
                if (len >= Constants.MinBallsPerLine) {
                    CheckVerticalLine(startSquare, true);
                }
            }

            return len;
        }

        /// <summary>
        /// Diagonal where x and y rise together. IsValidCoordinate bounds both axes, because a
        /// diagonal can leave the board through either one.
        /// </summary>
        public static int CheckDiagonal1Line(Point startSquare, bool shrink) {
            int len = 1;
            CBall initialBall = BoardBalls[startSquare.X, startSquare.Y];

            for (int x = startSquare.X + 1, y = startSquare.Y + 1; IsValidCoordinate(x, y); x++, y++) {
                CBall currentBall = BoardBalls[x, y];
                if ((currentBall == null) ||
                    (currentBall.Color != initialBall.Color) ||
                    (currentBall.State != EBallState.Normal)) {
                    break;
                }

                len += 1;
                if (shrink) {
                    currentBall.State = EBallState.Shrinking;
                }
            }

            for (int x = startSquare.X - 1, y = startSquare.Y - 1; IsValidCoordinate(x, y); x--, y--) {
                CBall currentBall = BoardBalls[x, y];
                if ((currentBall == null) ||
                    (currentBall.Color != initialBall.Color) ||
                    (currentBall.State != EBallState.Normal)) {
                    break;
                }

                len += 1;
                if (shrink) {
                    currentBall.State = EBallState.Shrinking;
                }
            }

            if (shrink) {
                initialBall.State = EBallState.Shrinking;
            }
            else {
                if (len >= Constants.MinBallsPerLine) {
                    CheckDiagonal1Line(startSquare, true);
                }
            }

            return len;
        }

        /// <summary>
        /// The other diagonal: x falls while y rises, then x rises while y falls.
        /// </summary>
        public static int CheckDiagonal2Line(Point startSquare, bool shrink) {
            int len = 1;
            CBall initialBall = BoardBalls[startSquare.X, startSquare.Y];

            for (int x = startSquare.X - 1, y = startSquare.Y + 1; IsValidCoordinate(x, y); x--, y++) {
                CBall currentBall = BoardBalls[x, y];
                if ((currentBall == null) ||
                    (currentBall.Color != initialBall.Color) ||
                    (currentBall.State != EBallState.Normal)) {
                    break;
                }

                len += 1;
                if (shrink) {
                    currentBall.State = EBallState.Shrinking;
                }
            }

            for (int x = startSquare.X + 1, y = startSquare.Y - 1; IsValidCoordinate(x, y); x++, y--) {
                CBall currentBall = BoardBalls[x, y];
                if ((currentBall == null) ||
                    (currentBall.Color != initialBall.Color) ||
                    (currentBall.State != EBallState.Normal)) {
                    break;
                }

                len += 1;
                if (shrink) {
                    currentBall.State = EBallState.Shrinking;
                }
            }

            if (shrink) {
                initialBall.State = EBallState.Shrinking;
            }
            else {
                if (len >= Constants.MinBallsPerLine) {
                    CheckDiagonal2Line(startSquare, true);
                }
            }

            return len;
        }

        public static void CheckGameOver() {
            bool free = false;

            // Any empty square means the game can go on.
            for (int y = 0; y < Constants.BoardSize; y++) {
                for (int x = 0; x < Constants.BoardSize; x++) {
                    if (BoardBalls[x, y] == null) {
                        free = true;
                    }
                }
            }

            if (!free) {
				// The game-over menu opens only when no other menu is shown, so repeated calls do
				// not replace a menu that is already open.
				if (Globals.Menu.CurrentMenu == ECurrentMenu.None) {
                    Globals.Menu.LoadGameOverMenu();
				}
			}
        }
    }
}
