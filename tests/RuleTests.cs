/*
 * Checks the game's core rules: path finding on a bare board array, line detection and scoring on
 * Gameplay's shared board, the high-score table, input repeat and menu wrapping. Gameplay and
 * Globals hold static state shared by the whole run. So each test first brings the game to the
 * main menu or a new game, then replaces the board or list before calling the rule. PutLine lays
 * the balls and CheckFromCentre resets Score and Multiplier, so each assertion sees one call's
 * effect.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static TorveFen.Tests.GameRunner;

namespace TorveFen.Tests
{
    /// <summary>
    /// The rules the jobs rest on. Board rules run with the game paused at the main menu, so that
    /// only the call under test changes the board.
    /// </summary>
    [Collection("Game")]
    public class RuleTests
    {
        [Fact]
        public void FindPath_GoesAroundBallsInOrderAndGivesNullWhenCutOff()
        {
            // The board is indexed [x, y], and the starting square holds the ball being moved.
            CBall[,] balls = new CBall[9, 9];
            balls[0, 0] = new CBall(0, EBallState.Normal);
            // A wall down column 1, open only at the bottom.
            for (int y = 0; y < 8; y++) balls[1, y] = new CBall(1, EBallState.Normal);

            List<Point> path = PathFinding.FindPath(balls, new Point(0, 0), new Point(2, 0));
            // Down column 0 (eight squares), across (1, 8), then up column 2 (nine squares) makes
            // 18; the start is left out and the target included.
            Assert.Equal(18, path.Count);
            Assert.Equal(new Point(0, 1), path.First());
            Assert.Equal(new Point(2, 0), path.Last());
            Point previous = new Point(0, 0);
            foreach (Point square in path)
            {
                // Each step moves exactly one square horizontally or vertically, never diagonally.
                Assert.Equal(1, System.Math.Abs(square.X - previous.X) + System.Math.Abs(square.Y - previous.Y));
                Assert.Null(balls[square.X, square.Y]);
                previous = square;
            }

            // Filling the only gap closes the wall, so no route exists.
            balls[1, 8] = new CBall(1, EBallState.Normal);
            Assert.Null(PathFinding.FindPath(balls, new Point(0, 0), new Point(2, 0)));
        }

        /// <summary>
        /// Puts a line of the given length through (4, 4), in the direction given, from two
        /// squares before it.
        /// </summary>
        static void PutLine(int length, int dx, int dy)
        {
            // Offsets start at -2, so five balls cover -2..2 around the centre and four cover
            // -2..1; with dx 1, dy -1 a five-line runs from (2, 6) to (6, 2).
            for (int i = 0; i < length; i++) Gameplay.BoardBalls[4 + (i - 2) * dx, 4 + (i - 2) * dy] = new CBall(5, EBallState.Normal);
        }

        /// <summary>
        /// The reset makes the score come from this check alone, at multiplier 1.
        /// </summary>
        static bool CheckFromCentre()
        {
            Gameplay.Score = 0;
            Gameplay.Multiplier = 1;
            return Gameplay.CheckForLines(new Point(4, 4));
        }

        [Fact]
        public void CheckForLines_FindsFiveInEachDirectionCountsCrossingsOnceAndNotFour()
        {
            MainMenu();
            On(() =>
            {
                int[][] directions = { new[] { 1, 0 }, new[] { 0, 1 }, new[] { 1, 1 }, new[] { 1, -1 } };
                foreach (int[] direction in directions)
                {
                    Gameplay.BoardBalls = new CBall[9, 9];
                    PutLine(5, direction[0], direction[1]);
                    Assert.True(CheckFromCentre());
                    Assert.Equal(5, Gameplay.BoardBalls.Cast<CBall>().Count(ball => ball != null && ball.State == EBallState.Shrinking));
                    // Five balls score PointsPerBalls(5), which is 10, times multiplier 1.
                    Assert.Equal(10, Gameplay.Score);
                    Assert.Equal(EGameplayState.BallsShrinking, Gameplay.GameplayState);

                    Gameplay.BoardBalls = new CBall[9, 9];
                    PutLine(4, direction[0], direction[1]);
                    // Four in a row is no line, so nothing is marked or scored.
                    Assert.False(CheckFromCentre());
                    Assert.Equal(0, Gameplay.Score);
                }

                // A row and a column of five crossing at (4, 4): nine balls, two lines.
                Gameplay.BoardBalls = new CBall[9, 9];
                PutLine(5, 1, 0);
                PutLine(5, 0, 1);
                Gameplay.Stats_TotalBalls = 0;
                Gameplay.Stats_TotalLines = 0;
                Assert.True(CheckFromCentre());
                // The shared centre counts once, so the crossing scores as one move of nine balls
                // rather than two of five.
                Assert.Equal(Gameplay.PointsPerBalls(9), Gameplay.Score);
                Assert.Equal(9, Gameplay.Stats_TotalBalls);
                Assert.Equal(2, Gameplay.Stats_TotalLines);

                // A ball still growing or shrinking ends a run.
                foreach (EBallState state in new[] { EBallState.Growing, EBallState.Shrinking })
                {
                    Gameplay.BoardBalls = new CBall[9, 9];
                    PutLine(5, 1, 0);
                    // (6, 4) ends the row, leaving only four normal balls in the run.
                    Gameplay.BoardBalls[6, 4].State = state;
                    Assert.False(CheckFromCentre());
                }
            });
        }

        [Fact]
        public void Score_PointsPerBallsAndTheMultiplierRiseInAChainAndResetAfterADeal()
        {
            // Up to five balls score 10, and each extra ball adds 2, 6, 10, then 14.
            Assert.Equal(new[] { 10, 10, 12, 18, 28, 42 }, new[] { 4, 5, 6, 7, 8, 9 }.Select(Gameplay.PointsPerBalls));

            MainMenu();
            On(() =>
            {
                Gameplay.BoardBalls = new CBall[9, 9];
                PutLine(5, 1, 0);
                // A second five, of colour 6, clear of the row, for the next check in the chain.
                for (int y = 0; y < 5; y++) Gameplay.BoardBalls[0, y] = new CBall(6, EBallState.Normal);
                Gameplay.Stats_HighestCombo = 1;
                Gameplay.Stats_HighestScoringMove = 0;
                Assert.True(CheckFromCentre());
                Assert.True(Gameplay.CheckForLines(new Point(0, 0)));
                // The first line scores 10 and raises the multiplier to 2; the second scores 10
                // times 2 and raises it to 3.
                Assert.Equal(10 + 10 * 2, Gameplay.Score);
                Assert.Equal(3, Gameplay.Multiplier);
                Assert.Equal(2, Gameplay.Stats_HighestCombo);
                // This records the single check's 20, not the chain's total of 30.
                Assert.Equal(20, Gameplay.Stats_HighestScoringMove);

                Gameplay.BoardBalls = new CBall[9, 9];
                // Dealing onto an empty board and closing the menu lets play resume, after which
                // the multiplier must be back at 1.
                Gameplay.PutNextBalls();
                Globals.Menu.DisableMenu();
            });
            Until(() => Gameplay.GameplayState == EGameplayState.Playing);
            Assert.Equal(1, On(() => Gameplay.Multiplier));
        }

        [Fact]
        public void CheckHighScore_KeepsOrderPutsTiesBelowTrimsToTenAndRefusesZero()
        {
            MainMenu();
            On(() =>
            {
                Globals.HighScores = new List<CHighScore>();
                Assert.False(Globals.CheckHighScore(true, 0, "Zero"));
                // With false as the first argument, a qualifying score is reported but not stored.
                Assert.True(Globals.CheckHighScore(false, 5, "Asked"));
                Assert.Empty(Globals.HighScores);

                for (int score = 10; score <= 100; score += 10) Assert.True(Globals.CheckHighScore(true, score, "P" + score));
                // The tie makes eleven entries, so the lowest, 10, is dropped.
                Assert.True(Globals.CheckHighScore(true, 50, "Tie"));
                Assert.Equal(10, Globals.HighScores.Count);
                Assert.Equal(new[] { 100, 90, 80, 70, 60, 50, 50, 40, 30, 20 }, Globals.HighScores.Select(h => h.Score));
                // The second 50 sits below the first: a score equal to an existing one goes under
                // it.
                Assert.Equal("Tie", Globals.HighScores[6].Name);

                // 20 only ties the lowest of a full table, so it is refused.
                Assert.False(Globals.CheckHighScore(true, 20, "Low"));
                Assert.Equal(10, Globals.HighScores.Count);
            });
        }

        [Fact]
        public void Input_FirstRepeatComes15FramesAfterThePressAndOppositesCancel()
        {
            NewGame();
            On(() => Gameplay.CursorSquare = new Point(0, 4));

            // Fifteen frames give only the press's move; the first repeat would fall on frame 16.
            Hold(15, Buttons.DPadRight);
            Assert.Equal(1, On(() => Gameplay.CursorSquare.X));
            // A new 16-frame hold gives the press and one repeat, taking X from 1 to 3.
            Hold(16, Buttons.DPadRight);
            Assert.Equal(3, On(() => Gameplay.CursorSquare.X));

            MainMenu();
            // Up and down held together cancel, so the first entry stays selected.
            Hold(2, Buttons.DPadUp, Buttons.DPadDown);
            Assert.Equal(Texts.MainMenu_NewGame, SelectedText());
        }

        [Fact]
        public void MainMenu_UpAndDownWrapAndBuyingKeepsTheSelectionOnItsEntry()
        {
            MainMenu();
            Press(Buttons.DPadUp);
            Assert.Equal(Texts.MainMenu_Exit, SelectedText());
            Press(Buttons.DPadDown);
            Assert.Equal(Texts.MainMenu_NewGame, SelectedText());

            Select(Texts.MainMenu_Exit);
            try
            {
                // Leaving trial mode removes the unlock entry, yet Exit must stay selected.
                On(() => Guide.IsTrialMode = false);
                Frames(2);
                Assert.DoesNotContain(Texts.MainMenu_UnlockFullGame, MenuTexts());
                Assert.Equal(Texts.MainMenu_Exit, SelectedText());
            }
            finally
            {
                // Restored even on failure, so later tests start from the trial-mode menu.
                On(() => Guide.IsTrialMode = true);
            }
        }
    }
}
