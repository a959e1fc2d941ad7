/*
 * Shows a score popup over a board square. The constructor renders the score, plus "x" and the
 * multiplier when it is above one, into a texture of its own built from digit cells. Each Update
 * grows the scale by shrinking steps and, once the scale reaches 0.6, fades alpha until
 * IsFinished; Draw renders it centered on Location.
 */
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TorveFen
{
	class CMovingText
	{
		Vector2 Location;
		Texture2D Texture;
		int Frame;
		float Scale;
		/// <summary>
		/// Steps run 1/60, 1/63, 1/66 and so on, so Scale reaches 0.6 after roughly a hundred
		/// updates.
		/// </summary>
		int ScaleStepDivisor = 60;
		/// <summary>
		/// Falling by 4 per Update from 255, it reaches 0, clamped from -1, on the 64th fading
		/// update.
		/// </summary>
		int Alpha = 255;

		public bool IsFinished
		{
			get
			{
				if (Alpha > 0)
				{
					return false;
				}

				return true;
			}
		}

		public CMovingText(int score, int multiplier, Point squarePoint)
		{
			// A score of 150 with multiplier 3 gives "150x3"; multiplier 1 gives "150".
			Texture = CreateNumberTexture(score.ToString() + (multiplier > 1 ? "x" + multiplier.ToString() : ""));
			Location = new Vector2(
				Gameplay.GetSquareX(squarePoint.X) + 32,
				Gameplay.GetSquareY(squarePoint.Y) + 32);
		}

		#region Graphics

		Texture2D CreateNumberTexture(string text)
		{
			// Number width and height of the Numbers texture
			int numberWidth = Textures.Numbers.Width / 11;
			int numberHeight = Textures.Numbers.Height;
			// Glyphs advance by two thirds of a cell but are drawn a full cell wide, so they
			// overlap. With 48-pixel cells, "150x3" gets 5*32+20 = 180 pixels, enough for the last
			// glyph, which ends at 176.
			int drawingNumberWidth = numberWidth / 3 * 2;
			
			// Texture to use as output device
			RenderTarget2D output = new RenderTarget2D(
				Globals.GameInstance.GraphicsDevice,
				drawingNumberWidth * text.Length + (drawingNumberWidth / 3 * 2),
				numberHeight,
				false,
				SurfaceFormat.Color,
				DepthFormat.None);

			Globals.GameInstance.GraphicsDevice.SetRenderTarget(output);
			Globals.GameInstance.GraphicsDevice.Clear(Color.Transparent);

			// Begin Sprite Batch
			SpriteBatch mySpriteBatch = new SpriteBatch(Globals.GameInstance.GraphicsDevice);
			mySpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			// Draw numbers
			for (int i = 0; i < text.Length; i++)
			{
				string digit = text[i].ToString(CultureInfo.InvariantCulture);

				if (digit != " ") // Space
				{
					Rectangle here;
					int digitIndex;

					if (digit == "x")
					{
						digitIndex = 10;
						int width = numberWidth / 3 * 2;
						int height = numberHeight / 3 * 2;
						// The sign is drawn at two thirds of the cell size and centered in the
						// cell.
						here = new Rectangle(drawingNumberWidth * i + (numberWidth - width) / 2, (numberHeight - height) / 2, width, height);
					}
					else
					{
						digitIndex = int.Parse(digit, CultureInfo.InvariantCulture);
						here = new Rectangle(drawingNumberWidth * i, 0, numberWidth, numberHeight);
					}

					mySpriteBatch.Draw(
						Textures.Numbers,
						here,
						new Rectangle(numberWidth * digitIndex, 0, numberWidth, numberHeight),
						Color.White);
				}
			}

			mySpriteBatch.End();
			mySpriteBatch.Dispose();
			// Switching back to the back buffer has to happen before the result is used as a texture.
			Globals.GameInstance.GraphicsDevice.SetRenderTarget(null);

			// Return a texture
			return output;
		}

		#endregion

		#region Logic

		public void Draw(SpriteBatch mySpriteBatch)
		{
			mySpriteBatch.Draw(Texture, Location, null, new Color(255, 255, 255, Alpha), 0f,
				new Vector2(Texture.Width / 2, Texture.Height / 2), Scale, 0, 0f);
		}

		public void Update()
		{
			Frame++;
			Scale += 1f / ScaleStepDivisor;
			ScaleStepDivisor += 3;

			if (Scale >= 0.6f)
			{
				Alpha -= 4;
			}

			if (Alpha < 0)
			{
				Alpha = 0;
			}
		}

		#endregion
	}
}
