/*
 * Draws the gameplay screen each frame, based on GameplayState. While squares are dealt, the board
 * background fades in and every square slides from its origin to its destination by the ratio of
 * the current frame to DealingFrames. In other states it draws, in order, the background (skipped
 * for screenshots), the scoreboard, the next-ball preview, the cursor, the grid with selection and
 * path highlights, the balls, the ball in flight and the floating score texts. That order decides
 * what is on top: balls cover squares, and the moving ball and texts cover everything.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TorveFen {
	static partial class Gameplay {
#region Draw

		public static void DrawCursor(SpriteBatch mySpriteBatch, int x, int y) {
			// Opacity runs from 189 - 63 = 126 to 189 + 63 = 252 as the cosine swings; with the
			// animation off it stays at 252. Both ends fit in a byte.
			int currentCursorOpacity = 189 + (int)(63 * (Globals.Options.CursorAnimationEnabled ? Math.Cos(CursorAnimationAngle) : 1.0));

			// Centres a cursor texture of any size over the square by shifting it by half the
			// difference between texture size and square size.
			mySpriteBatch.Draw(Textures.Cursor,
				new Vector2(GetSquareX(x) - ((Textures.Cursor.Width - Constants.SquareSize) / 2), GetSquareY(y) - ((Textures.Cursor.Height - Constants.SquareSize) / 2)),
				new Color(Color.White, (byte)currentCursorOpacity));
		}

		public static void DrawNextPieces(SpriteBatch mySpriteBatch) {
			if (!Globals.Options.ShowNext) {
				return;
			}

			// Centres the row of preview squares in a 352-pixel area to the right of the board:
			// the width left over after NextBalls.Count squares is split evenly on both sides.
			int startInX = Constants.BoardRight + ((352 - Constants.SquareSize * NextBalls.Count) / 2);
			int startInY = 328;

			for (int i = 0; i < NextBalls.Count; i++) {
                Vector2 vector = new Vector2(startInX + i * Constants.SquareSize, startInY);
                mySpriteBatch.Draw(Textures.BoardSquare, vector, Color.White);
                mySpriteBatch.Draw(NextBalls[i].Texture, vector, Color.White);
			}
		}

		public static void DrawBoardBack(SpriteBatch mySpriteBatch, float transparencyLevel) {
			mySpriteBatch.Draw(Textures.BoardBack,
				new Vector2((Constants.ScreenWidth - Textures.BoardBack.Width) / 2, (Constants.ScreenHeight - Textures.BoardBack.Height) / 2),
				new Color(Color.White, transparencyLevel));
		}

		private static void DrawScoreboard(SpriteBatch mySpriteBatch) {
            // The width of "0" is used as a fixed cell width for every digit, so the score keeps
            // its place when its digits change.
            int width = (int)Textures.ScoreboardSpriteFont.MeasureString("0").X;
            string sScore = Score.ToString();

            Vector2 vectorScoreText = Textures.ScoreboardSpriteFont.MeasureString(Texts.Scoreboard_Score);
            // Centres the label horizontally in the space left of the board, and centres the
            // two-line block (label plus score) vertically on the screen.
            Vector2 vectorText = new Vector2((Constants.BoardX - vectorScoreText.X) / 2, (Constants.ScreenHeight - (vectorScoreText.Y * 2)) / 2);
            // The score line sits just below the label and is centred using cell width times digit
            // count, not its measured width.
            Vector2 vectorScore = new Vector2((Constants.BoardX - width * sScore.Length) / 2, vectorText.Y + vectorScoreText.Y);
            Vector2 vectorShadow = new Vector2(3, 3);

			// Shadow
			mySpriteBatch.DrawString(Textures.ScoreboardSpriteFont, Texts.Scoreboard_Score, vectorText + vectorShadow, Color.Black);
			// The shadow is drawn first, 3 pixels down and right, so the white text drawn after it
			// covers it.
			DrawStringMonospaced(mySpriteBatch, Textures.ScoreboardSpriteFont, sScore, vectorScore + vectorShadow, width, Color.Black);

			// Text
			mySpriteBatch.DrawString(Textures.ScoreboardSpriteFont, Texts.Scoreboard_Score, vectorText, Color.White);
			DrawStringMonospaced(mySpriteBatch, Textures.ScoreboardSpriteFont, sScore, vectorScore, width, Color.White);
		}

		public static void Draw(SpriteBatch mySpriteBatch, bool takingScreenshot) {
            if (GameplayState == EGameplayState.NoGame) {
                return;
            }

            // Dealing squares
            if (GameplayState == EGameplayState.DealingSquares) {
                // Background opacity follows the dealing progress; halfway through DealingFrames
                // it is 0.5.
                DrawBoardBack(mySpriteBatch, Convert.ToSingle((double)DealingSquaresCurrentFrame / Constants.DealingFrames));

                foreach (SOriginDestinationVector vectors in DealingSquaresVectors) {
                    // SmoothStep eases the movement, so squares start and stop slowly and reach
                    // the exact destination when the frame counter equals DealingFrames.
                    Vector2 vector = Vector2.SmoothStep(vectors.Origin, vectors.Destination, Convert.ToSingle((double)DealingSquaresCurrentFrame / Constants.DealingFrames));
                    mySpriteBatch.Draw(Textures.BoardSquare, vector, Color.White);
                }
            }
            else {
                // Screenshots leave the background out and keep everything else.
                if (!takingScreenshot) {
                    DrawBoardBack(mySpriteBatch, 1f);
                }

                DrawScoreboard(mySpriteBatch);
                DrawNextPieces(mySpriteBatch);

				// The cursor is drawn only while the player can act and no menu covers the board.
				if ((GameplayState == EGameplayState.Playing) && (Globals.Menu.CurrentMenu == ECurrentMenu.None)) {
					DrawCursor(mySpriteBatch, CursorSquare.X, CursorSquare.Y);
				}

				for (int y = 0; y < Constants.BoardSize; y++) {
                    for (int x = 0; x < Constants.BoardSize; x++) {
                        Texture2D squareTexture;
                        Color squareTextureColor;

                        if ((SelectedSquare != null) && (x == SelectedSquare.Value.X) && (y == SelectedSquare.Value.Y)) {
                            squareTexture = Textures.BoardSquareSelected;
                        }
                        else {
                            squareTexture = Textures.BoardSquare;
                        }
                        // The path highlight is shown only in the Playing state.
                        if ((GameplayState == EGameplayState.Playing) && (PathContainsXY(x, y))) {
                            squareTextureColor = Color.Yellow;
                        }
                        else {
                            squareTextureColor = Color.White;
                        }

                        mySpriteBatch.Draw(squareTexture, GetSquareVector(x, y), squareTextureColor);

                        CBall ball = BoardBalls[x, y];
                        if (ball != null) {
                            Rectangle ballRectangle;

                            // Draw ball
                            if (ball.State == EBallState.Normal) {
                                    ballRectangle = new Rectangle(
                                        GetSquareX(x),
                                        GetSquareY(y),
                                        Constants.SquareSize,
                                        Constants.SquareSize);
                            }
                            else {
                                // Square centred on the point 32 pixels right and down from the
                                // square corner, with side 2 × BallsSize; at BallsSize 10 it is 20
                                // pixels wide, drawn 22 pixels in from the corner.
                                ballRectangle = new Rectangle(
                                    GetSquareX(x) + 32 - Gameplay.BallsSize,
                                    GetSquareY(y) + 32 - Gameplay.BallsSize,
                                    Gameplay.BallsSize * 2,
                                    Gameplay.BallsSize * 2);
                            }

                            mySpriteBatch.Draw(ball.Texture, ballRectangle, Color.White);
                        }
                    }
                }

                // Moving ball
                if (GameplayState == EGameplayState.BallMoving) {
                    // The travelling ball has been taken off BoardBalls, so this is the only place
                    // it is drawn, at its free pixel position.
                    mySpriteBatch.Draw(BallMoving.Texture, new Vector2(BallMovingCurrentPixel.X, BallMovingCurrentPixel.Y), Color.White);
                }

                // Moving texts
                foreach (CMovingText mtext in MovingTexts) {
                    // Drawn last so score texts float above the board and balls.
                    mtext.Draw(mySpriteBatch);
                }
            }
        }

#endregion
    }
}
