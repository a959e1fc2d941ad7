using System.Xml.Schema;

namespace TorveFen
{
    /// <summary>
    /// Phase of the board animation and turn cycle.
    /// </summary>
    enum EGameplayState
    {
        NoGame,
        BallsGrowing,
        BallsShrinking,
        BallMoving,
        Playing,
        DealingSquares,
    }

    /// <summary>
    /// A background choice; FileName identifies it.
    /// </summary>
    struct SBackground
    {
        public Microsoft.Xna.Framework.Graphics.Texture2D Texture;
	    public Microsoft.Xna.Framework.Graphics.Texture2D ThumbnailTexture;
	    public string FileName;
    }
}
