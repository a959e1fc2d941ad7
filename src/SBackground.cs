/*
 * Pairs a background image with its thumbnail and its file name.
 */
namespace TorveFen
{
    struct SBackground
    {
        public Microsoft.Xna.Framework.Graphics.Texture2D Texture;
	    public Microsoft.Xna.Framework.Graphics.Texture2D ThumbnailTexture;
	    public string FileName;
    }
}
