/*
 * Handles dealing the board, queuing new balls and placing them, and converting board coordinates
 * to screen pixels. CreateDealingSquares gives every board square a random start point off screen
 * and its on-screen square as the end point; Draw and UpdateDealingSquares then animate these
 * points by DealingSquaresCurrentFrame. AddNextBalls keeps the preview queue at three balls.
 * PutNextBalls moves queued balls onto random empty squares from GetFreeSpaces, records those
 * squares in LastPutBallsSquares for the later line check, refills the queue and starts the
 * growing animation. DrawStringMonospaced draws text with a fixed cell width per character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TorveFen {
    static partial class Gameplay {
        /// <summary>
        /// One generator shared by the dealing layout, ball colours and free-square choice, so all
        /// of them draw from the same sequence.
        /// </summary>
        private static Random RandomGenerator = new Random();

        public static void CreateDealingSquares() {
            DealingSquaresVectors = new List<SOriginDestinationVector>();
            for (int x = 0; x < Constants.BoardSize; x++) {
                for (int y = 0; y < Constants.BoardSize; y++) {
                    SOriginDestinationVector odv = new SOriginDestinationVector();
                    odv.Origin = new Vector2(-100, -100);
                    odv.Destination = GetSquareVector(x, y);
                    // A coin flip decides whether the square flies in from the top or bottom edge
                    // (random X) or from the left or right edge (random Y).
                    if (RandomGenerator.Next(2) == 0) {
                        odv.Origin.X = RandomGenerator.Next(-164, 1380);
                        // Rows with y below 4 start above the screen and the rest start below it,
                        // so squares come in from the nearer edge.
                        if (y < 4) {
                            // Starts at least one full square above the top edge, plus up to 99
                            // extra pixels, so the square is fully hidden on the first frame.
                            odv.Origin.Y = -Constants.SquareSize - RandomGenerator.Next(100);
                        }
                        else {
                            odv.Origin.Y = Constants.ScreenHeight + RandomGenerator.Next(100);
                        }
                    }
                    else {
                        odv.Origin.Y = RandomGenerator.Next(-164, 820);
                        if (x < 4) {
                            // Same rule on the horizontal axis: columns with x below 4 enter from
                            // the left and the rest from the right.
                            odv.Origin.X = -Constants.SquareSize - RandomGenerator.Next(100);
                        }
                        else {
                            odv.Origin.X = Constants.ScreenWidth + RandomGenerator.Next(100);
                        }
                    }
                    DealingSquaresVectors.Add(odv);
                }
            }
            // Restarting the counter at 0 makes the draw interpolation begin exactly at the
            // origins.
            DealingSquaresCurrentFrame = 0;
        }

        public static void AddNextBalls() {
            // Only tops up the queue; balls already queued keep their order and colour.
            while (NextBalls.Count < 3) {
                NextBalls.Add(new CBall(RandomGenerator.Next(Constants.BallColors), EBallState.Growing));
            }
        }

        public static void PutNextBalls() {
            LastPutBallsSquares.Clear();
            // Fills the queue when it is empty so that this call always has balls to place.
            if (NextBalls.Count == 0) {
                AddNextBalls();
            }

            List<Point> freeSpaces = GetFreeSpaces();

            // Stops early when the board is full, and any unplaced balls stay queued. Removing the
            // used index from freeSpaces keeps two balls from landing on the same square.
            while (NextBalls.Count > 0 && freeSpaces.Count > 0) {
                int rndFreeSpacesIndex = RandomGenerator.Next(freeSpaces.Count);
                Point rndFreeSpace = freeSpaces[rndFreeSpacesIndex];

                BoardBalls[rndFreeSpace.X, rndFreeSpace.Y] = NextBalls.First();
                LastPutBallsSquares.Add(rndFreeSpace);

                NextBalls.Remove(NextBalls.First());
                freeSpaces.RemoveAt(rndFreeSpacesIndex);
            }

            AddNextBalls();

            // Growing starts from size 0; UpdateBallsGrowing raises BallsSize each frame and
            // leaves this state once it reaches 32.
            BallsSize = 0;
            GameplayState = EGameplayState.BallsGrowing;
            Sounds.PlayBallsGrowing();
        }

        /// <summary>
        /// Collects every empty square in row-major order (y outer, x inner); an empty list means
        /// the board is full.
        /// </summary>
        public static List<Point> GetFreeSpaces() {
            List<Point> freeSpaces = new List<Point>();

            for (int y = 0; y < Constants.BoardSize; y++) {
                for (int x = 0; x < Constants.BoardSize; x++) {
                    if (BoardBalls[x, y] == null) {
                        freeSpaces.Add(new Point(x, y));
                    }
                }
            }

            return freeSpaces;
        }

        public static void DrawStringMonospaced(SpriteBatch mySpriteBatch, SpriteFont font, string text, Vector2 position, int characterWidth, Color color) {
            for (int index = 0; index <= text.Length - 1; index++) {
                float positionCorrector = font.MeasureString(text[index].ToString()).X;
                // Centres each glyph in its cell: with characterWidth 20 and a glyph 12 pixels
                // wide, the offset is (20 - 12) / 2 = 4, so the character at index 2 is drawn at
                // position.X + 40 + 4.
                Vector2 vector = new Vector2(position.X + (index * characterWidth) + Convert.ToInt32((characterWidth - positionCorrector) / 2), position.Y);
                mySpriteBatch.DrawString(font, text[index].ToString(), vector, color);
            }
        }

        public static int GetSquareX(int x) {
            // Pixel position of a column is the board origin plus the column index times
            // SquareSize; GetSquareY does the same for rows.
            return Constants.BoardX + (x * Constants.SquareSize);
        }

        public static int GetSquareY(int y) {
            return Constants.BoardY + (y * Constants.SquareSize);
        }

        public static Vector2 GetSquareVector(int x, int y) {
            return new Vector2(GetSquareX(x), GetSquareY(y));
        }

        public static Point GetSquarePixels(int x, int y) {
            return new Point(GetSquareX(x), GetSquareY(y));
        }

        public static Point GetSquarePixels(Point square) {
            return new Point(GetSquareX(square.X), GetSquareY(square.Y));
        }
    }
}
