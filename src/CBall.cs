/*
 * Holds a ball's color index and state, and picks its texture from the ball or shape set according
 * to the pieces option.
 */
using Microsoft.Xna.Framework.Graphics;

namespace TorveFen
{
	class CBall
	{
		public int Color;
		public EBallState State;

		public CBall(int color, EBallState state)
		{
			Color = color;
			State = state;
		}

		public Texture2D Texture
		{
			get
			{
				if (Globals.Options.PiecesBalls)
				{
					return Textures.Balls[Color];
				}

				return Textures.Shapes[Color];
			}
		}
	}
}
