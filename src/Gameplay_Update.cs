/*
 * Per-frame update. Update ticks the floating texts, stops while a menu is shown, opens the main
 * menu on a Start press or disconnect, and otherwise dispatches on GameplayState. Flow:
 * DealingSquares ends in PutNextBalls, then BallsGrowing, then Playing. In Playing, selecting a
 * ball and then an empty square with a path gives BallMoving. On arrival, a line gives
 * BallsShrinking and then Playing; no line triggers PutNextBalls again. In trial mode, more than
 * 40 moves opens the demo menu.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TorveFen {
	static partial class Gameplay {
		#region Update

		public static void UpdateDealingSquares() {
			// At the final frame the vectors are dropped and the first balls are placed;
			// PutNextBalls leaves this state, so this branch runs once.
			if (DealingSquaresCurrentFrame == Constants.DealingFrames) {
				DealingSquaresVectors.Clear();
				PutNextBalls();
			}
			else if (DealingSquaresCurrentFrame < Constants.DealingFrames) {
				DealingSquaresCurrentFrame += 1;
			}
		}

		public static void UpdateBallsGrowing() {
			// Grows by one per frame, so a full grow from 0 takes 32 frames.
			if (Gameplay.BallsSize < 32) {
				Gameplay.BallsSize += 1;
			}

			if (Gameplay.BallsSize == 32) {
				for (int y = 0; y < Constants.BoardSize; y++) {
					for (int x = 0; x < Constants.BoardSize; x++) {
						// Growing balls must become Normal before the line checks, because runs
						// stop at any ball that is not Normal.
						if ((BoardBalls[x, y] != null) && (BoardBalls[x, y].State == EBallState.Growing)) {
							BoardBalls[x, y].State = EBallState.Normal;
						}
					}
				}

				Gameplay.GameplayState = EGameplayState.Playing;

				bool lineFound = false;
				foreach (Point square in LastPutBallsSquares) {
					// Each newly placed square is scored at multiplier 1. CheckForLines also
					// switches the state to BallsShrinking, overriding the Playing set above.
					Multiplier = 1;
					if (CheckForLines(square)) {
						lineFound = true;
					}
				}
				// After a placement that made a line, the next scoring move starts at multiplier
				// 2; otherwise the combo resets to 1.
				if (lineFound) {
					Multiplier = 2;
				}
				else {
					Multiplier = 1;
				}

				// A line frees squares, so the game-over check runs only when no line was found.
				if (!lineFound) {
					CheckGameOver();
				}
			}
		}

		public static void UpdateBallsShrinking() {
			if (BallsSize > 0) {
				BallsSize -= 1;
			}

			// Marked balls leave the board only once the animation reaches 0. Multiplier is not
			// reset here, so consecutive scoring moves keep raising it.
			if (BallsSize == 0) {
				for (int y = 0; y < Constants.BoardSize; y++) {
					for (int x = 0; x < Constants.BoardSize; x++) {
						if ((BoardBalls[x, y] != null) && (BoardBalls[x, y].State == EBallState.Shrinking)) {
							BoardBalls[x, y] = null;
						}
					}
				}
				GameplayState = EGameplayState.Playing;
			}
		}

		public static void UpdateBallMoving() {
			// Requires a non-null PathSquares and a valid index; both are set when the move starts
			// in UpdatePlaying.
			Point destPixel = GetSquarePixels(Gameplay.PathSquares[Gameplay.BallMovingNextPathSquareIndex]);

			// On reaching the current waypoint, the ball heads for the next one. After the last
			// waypoint it is placed on the board and the path is cleared.
			if (Gameplay.BallMovingCurrentPixel == destPixel) {
				if (Gameplay.BallMovingNextPathSquareIndex < Gameplay.PathSquares.Count - 1) {
					Gameplay.BallMovingNextPathSquareIndex += 1;
					destPixel = GetSquarePixels(Gameplay.PathSquares[Gameplay.BallMovingNextPathSquareIndex]);
				}
				else {
					BoardBalls[PathSquares.Last().X, Gameplay.PathSquares.Last().Y] = Gameplay.BallMoving;
					Gameplay.PathSquares = null;

					// CursorSquare is still the destination, because cursor input is handled only
					// in Playing. With no line, new balls are dealt and the multiplier is kept.
					if (!Gameplay.CheckForLines(Gameplay.CursorSquare)) {
					    PutNextBalls();
					}
				}
			}

			// Moves BallPixelsPerFrame on each axis toward the target, so diagonal steps move on
			// both axes in the same frame.
			if (BallMovingCurrentPixel.X < destPixel.X) {
				BallMovingCurrentPixel.X += Constants.BallPixelsPerFrame;
			}
			if (BallMovingCurrentPixel.X > destPixel.X) {
				BallMovingCurrentPixel.X -= Constants.BallPixelsPerFrame;
			}

			if (BallMovingCurrentPixel.Y < destPixel.Y) {
				BallMovingCurrentPixel.Y += Constants.BallPixelsPerFrame;
			}
			if (BallMovingCurrentPixel.Y > destPixel.Y) {
				BallMovingCurrentPixel.Y -= Constants.BallPixelsPerFrame;
			}
		}

		public static void UpdatePlaying() {
            // One full cosine cycle every 120 frames.
			// Update cursor animation effect
			Gameplay.CursorAnimationAngle += Constants.CursorAnimationAngleVelocity;
			if (Gameplay.CursorAnimationAngle > 2 * Constants.CursorAnimationAngleVelocity * 60) {
				// Subtracting one full period instead of resetting to zero keeps the leftover
				// phase, so the pulse has no visible jump.
				Gameplay.CursorAnimationAngle -= 2 * Constants.CursorAnimationAngleVelocity * 60;
			}

			#region Cursor Movement
			// Cursor movement
			if (Input.IntermittentLeft) {
				// The cursor wraps from one edge to the other. The path is recomputed after each
				// step so the highlight follows the cursor.
				Gameplay.CursorSquare.X -= 1;
				if (Gameplay.CursorSquare.X < 0) {
					Gameplay.CursorSquare.X = 8;
				}
				Gameplay.FindPath();
			}
			if (Input.IntermittentRight) {
				Gameplay.CursorSquare.X += 1;
				if (Gameplay.CursorSquare.X > 8) {
					Gameplay.CursorSquare.X = 0;
				}
				Gameplay.FindPath();
			}
			if (Input.IntermittentUp) {
				Gameplay.CursorSquare.Y -= 1;
				if (Gameplay.CursorSquare.Y < 0) {
					Gameplay.CursorSquare.Y = 8;
				}
				Gameplay.FindPath();
			}
			if (Input.IntermittentDown) {
				Gameplay.CursorSquare.Y += 1;
				if (Gameplay.CursorSquare.Y > 8) {
					Gameplay.CursorSquare.Y = 0;
				}
				Gameplay.FindPath();
			}
			#endregion
			#region Selection
			// Ball selection
			if ((Input.PressedState.SelectBall) && (!Input.PreviousPressedState.SelectBall)) {
				if (Gameplay.BoardBalls[CursorSquare.X, CursorSquare.Y] == null) {
					if (Gameplay.SelectedSquare == null) {
						Sounds.PlayInvalidAction();
					}
					else {
						// A move needs the path that FindPath found for the current cursor square;
						// with no path the press is rejected.
						if (Gameplay.PathSquares == null) {
							Sounds.PlayInvalidAction();
						}
						else {
							Sounds.PlayDeselectBall();
							// The ball is lifted off the board for the flight. This leaves its old
							// square empty and keeps it from being drawn twice.
							Gameplay.BallMoving = Gameplay.BoardBalls[Gameplay.SelectedSquare.Value.X, Gameplay.SelectedSquare.Value.Y];
							Gameplay.BoardBalls[Gameplay.SelectedSquare.Value.X, Gameplay.SelectedSquare.Value.Y] = null;
							Gameplay.BallMovingCurrentPixel = Gameplay.GetSquarePixels(Gameplay.SelectedSquare.Value);
							Gameplay.BallMovingNextPathSquareIndex = 0;
							Gameplay.SelectedSquare = null;
							Gameplay.Stats_TotalMoves += 1;

							Gameplay.GameplayState = EGameplayState.BallMoving;
						}
					}
				}
				else {
					Sounds.PlaySelectBall();
					// Pressing on any ball, including a different one, replaces the current
					// selection.
					Gameplay.SelectedSquare = Gameplay.CursorSquare;
				}
			}
			#endregion
		}

		public static void Update() {
			foreach (CMovingText text in MovingTexts) {
				text.Update();
			}

			// At most one finished text is removed per frame. The break stops the loop after the
			// list has changed, and removal happens outside the foreach above, because changing a
			// list during foreach throws.
			for (int i = 0; i < MovingTexts.Count; i++) {
				if (MovingTexts[i].IsFinished) {
					MovingTexts.Remove(MovingTexts[i]);
					break;
				}
			}

			// While a menu is shown, gameplay is frozen, but floating texts keep moving.
			if (Globals.Menu.CurrentMenu != ECurrentMenu.None) {
				return;
			}

			// A new Start press or a disconnected controller opens the main menu with a sound and
			// skips this frame's gameplay update.
			if ((Input.PressedState.MenuStart && !Input.PreviousPressedState.MenuStart) ||
				(!Input.LastUsedPlayerIndexIsConnected)) {
				Input.SetAllPreviousMenuPressed();
				Globals.Menu.LoadMainMenu();
				Sounds.MenuSelect.Play();
				return;
			}

			switch (GameplayState) {
				case EGameplayState.DealingSquares:
					UpdateDealingSquares();
					break;
				case EGameplayState.BallMoving:
					UpdateBallMoving();
					break;
				case EGameplayState.BallsGrowing:
					UpdateBallsGrowing();
					break;
				case EGameplayState.BallsShrinking:
					UpdateBallsShrinking();
					break;
				case EGameplayState.Playing:
					UpdatePlaying();
					break;
			}

			if (Globals.IsTrial) {
				// Checked after the dispatch, so the move that goes past 40 has already started.
				if (TrialMovements > 40) {
					Input.SetAllPreviousMenuPressed();
					Globals.Menu.LoadDemoAdForMovementLimitMenu();
				}
			}
		}

		#endregion
	}
}
