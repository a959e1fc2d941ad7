/*
 * Loads every texture and font once at startup into static fields that the drawing code reads.
 * Backgrounds is a 5 by 4 grid of full images with matching thumbnails, numbered from 1 to 20.
 * Balls and Shapes each hold one texture per ball colour, indexed from 0 to BallColors - 1.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace TorveFen
{
    static class Textures
    {
        static public Texture2D Black, White, Title, Congratulations, GameOver;
        static public Texture2D BoardSquare, BoardSquareSelected, BoardBack;
        static public Texture2D Cursor, Numbers, ButtonA, ButtonB, ButtonX, ButtonY, ButtonA_BN, HelpRules;
        static public Texture2D Bullet, SelectedBackground;
        static public SpriteFont MenuSpriteFont, MenuBoldSpriteFont, MenuSmallSpriteFont, MenuSmallBoldSpriteFont, ScoreboardSpriteFont;
        static public SBackground[,] Backgrounds;
        static public Texture2D[] Balls, Shapes;

        static public void LoadContent(ContentManager contentManager)
        {
            Black = contentManager.Load<Texture2D>("Black");
            White = contentManager.Load<Texture2D>("White");
            Title = contentManager.Load<Texture2D>("Title");
            Congratulations = contentManager.Load<Texture2D>("Congratulations");
            GameOver = contentManager.Load<Texture2D>("GameOver");
            BoardSquare = contentManager.Load<Texture2D>("BoardSquare");
            BoardSquareSelected = contentManager.Load<Texture2D>("BoardSquareSelected");
            BoardBack = contentManager.Load<Texture2D>("BoardBack");
            Cursor = contentManager.Load<Texture2D>("Cursor");
            Numbers = contentManager.Load<Texture2D>("Numbers");
            MenuSpriteFont = contentManager.Load<SpriteFont>("MenuSpriteFont");
            MenuBoldSpriteFont = contentManager.Load<SpriteFont>("MenuBoldSpriteFont");
            MenuSmallSpriteFont = contentManager.Load<SpriteFont>("MenuSmallSpriteFont");
            MenuSmallBoldSpriteFont = contentManager.Load<SpriteFont>("MenuSmallBoldSpriteFont");
            ScoreboardSpriteFont = contentManager.Load<SpriteFont>("ScoreboardSpriteFont");
            HelpRules = contentManager.Load<Texture2D>("HelpRules");
            Bullet = contentManager.Load<Texture2D>("Bullet");

            ButtonA = contentManager.Load<Texture2D>("Controller_A");
            ButtonB = contentManager.Load<Texture2D>("Controller_B");
            ButtonX = contentManager.Load<Texture2D>("Controller_X");
            ButtonY = contentManager.Load<Texture2D>("Controller_Y");
            ButtonA_BN = contentManager.Load<Texture2D>("Controller_A_BN");

            SelectedBackground = contentManager.Load<Texture2D>("SelectedBackground");

            // The first index is the column (x, 5 values) and the second is the row (y, 4 values).
            Backgrounds = new SBackground[5, 4];
            int Count = 1;
            // The outer loop runs over rows, so numbering goes across a row first: [0,0] is
            // Background1, [4,0] is Background5 and [0,1] is Background6.
            for (int y = 0; y <= Backgrounds.GetUpperBound(1); y++)
                for (int x = 0; x <= Backgrounds.GetUpperBound(0); x++)
                {
                    // Keeping the file name lets the options store the chosen background by name,
                    // which LoadOptions later loads again.
                    Backgrounds[x, y].FileName = "Background" + Count;
                    Backgrounds[x, y].Texture = contentManager.Load<Texture2D>(Backgrounds[x, y].FileName);
                    // Each thumbnail asset name is "Thumbnail" followed by its background's name,
                    // for example "ThumbnailBackground3".
                    Backgrounds[x, y].ThumbnailTexture = contentManager.Load<Texture2D>("Thumbnail" + Backgrounds[x, y].FileName);
                    Count++;
                }

            Balls = new Texture2D[Constants.BallColors];
            for (int i = 0; i < Constants.BallColors; i++)
            {
                // Asset names run from Ball0 to Ball6, so the array index matches the colour
                // number used by gameplay.
                Balls[i] = contentManager.Load<Texture2D>("Ball" + i);
            }

            Shapes = new Texture2D[Constants.BallColors];
            for (int i = 0; i < Constants.BallColors; i++)
            {
                Shapes[i] = contentManager.Load<Texture2D>("Shape" + i);
            }
        }
    }
}
