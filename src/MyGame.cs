/*
 * Runs the XNA game loop. The constructor sets a 1280x720 back buffer and a variable time step,
 * and adds gamer services. Update does nothing beyond media and vibration handling until a storage
 * device is selected. On the first update after that, it loads options and high scores and starts
 * the playlist; from then on, each update reads input, then runs gameplay, then the menu. Draw
 * shows a black screen until the device exists, then draws the background, gameplay and menu in
 * one sprite batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace TorveFen
{
    public class MyGame : Game
    {
        public GraphicsDeviceManager MyGraphicsDeviceManager;
        public SpriteBatch MySpriteBatch;
        public int FramesPerSecond;

        private bool IsFirstUpdate = true, MediaPlayerGameHasControl = true, PreviousMediaPlayerGameHasControl;

        public MyGame()
        {
            // Set first so the static helpers in Globals can reach the content manager and
            // ResetElapsedTime.
            Globals.GameInstance = this;

            MyGraphicsDeviceManager = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            MyGraphicsDeviceManager.PreferredBackBufferWidth = Constants.ScreenWidth;
            MyGraphicsDeviceManager.PreferredBackBufferHeight = Constants.ScreenHeight;
            MyGraphicsDeviceManager.SynchronizeWithVerticalRetrace = true;
            // With a variable time step, Update runs once per drawn frame, and the frame rate
            // follows the vertical retrace.
            IsFixedTimeStep = false;
            Components.Add(new GamerServicesComponent(this));
        }

        protected override void Initialize()
        {
            // base.Initialize calls LoadContent, so sounds, songs and textures are ready before
            // the menu is built.
            base.Initialize();

            Texts.LoadEnglish();

            // The display reports no refresh rate here, so 60 is assumed.
            FramesPerSecond = 60;

            Globals.Menu = new CGameMenu();
            Globals.Menu.LoadMainMenu();

            Gameplay.Initialize();
        }

        protected override void LoadContent()
        {
            MySpriteBatch = new SpriteBatch(GraphicsDevice);

            Sounds.LoadContent(Content);
            Songs.LoadContent(Content);
            Textures.LoadContent(Content);
        }

        protected override void UnloadContent()
        {
           
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Detects the moment the game gets media control back, for example after user music
            // stops, and restarts the current song. The first update is skipped because the
            // playlist has not started yet.
            PreviousMediaPlayerGameHasControl = MediaPlayerGameHasControl;
            MediaPlayerGameHasControl = MediaPlayer.GameHasControl;
            if (!IsFirstUpdate && MediaPlayerGameHasControl && !PreviousMediaPlayerGameHasControl)
            {
                try { MediaPlayer.Play(Songs.Playlist[Songs.CurrentSongIndex]); }
                catch {}
            }

            // While the guide overlay is shown or the window is inactive, only vibration keeps
            // updating and the rest of the game is paused.
            if (Guide.IsVisible || !IsActive)
            {
                Vibration.Update();
                return;
            }

            MyStorageDevice.Update();

            if (MyStorageDevice.Device != null)
            {
                // One-time startup; it waits for the device because options and high scores are
                // read from it.
                if (IsFirstUpdate)
                {
                    Globals.LoadOptions();
                    Globals.LoadHighScores();
                    // Without repeat, each finished song stops, which raises MediaStateChanged and
                    // moves the playlist on.
                    MediaPlayer.IsRepeating = false;
                    MediaPlayer.Play(Songs.Playlist[Songs.CurrentSongIndex]);
                    MediaPlayer.MediaStateChanged += MediaStateChangedEventHandler;
                    IsFirstUpdate = false;
                }

                // Input is read before gameplay and menu so both see this frame's state; the
                // repeat counter advances only after both have used it.
                Input.Update();

                // GAMEPLAY
                Gameplay.Update();

                Globals.Menu.Update();

                Input.UpdateWaitToRepeatCounter();
                Vibration.Update();
                UpdateWindowsAndDebugSpecific();
                
                // During play, input is tied to the last active controller; in menus any
                // controller is accepted.
                if (Globals.Menu.CurrentMenu == ECurrentMenu.None)
                    Input.LockPlayerIndexToLast();
                else
                    Input.UnLockPlayerIndex();
            }
        }

        void MediaStateChangedEventHandler(object sender, EventArgs e)
        {
            if (MediaPlayer.State == MediaState.Stopped && MediaPlayer.GameHasControl)
            {
                Songs.CurrentSongIndex++;
                // Wraps around: with three songs, index 2 moves on to 0.
                if (Songs.CurrentSongIndex > Songs.Playlist.Count - 1) Songs.CurrentSongIndex = 0;
                MediaPlayer.Play(Songs.Playlist[Songs.CurrentSongIndex]);
            }
        }

        public void UpdateWindowsAndDebugSpecific() { }

        protected override void Draw(GameTime gameTime)
        {
            if (MyStorageDevice.Device == null)
            {
                GraphicsDevice.Clear(Color.Black);
                return;
            }

            GraphicsDevice.Clear(Color.Black);

            // NonPremultiplied blending treats texture colours as straight alpha.
            MySpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            MySpriteBatch.Draw(Globals.Options.BackgroundTexture, new Vector2(0, 0), Color.White);

            Gameplay.Draw(MySpriteBatch, false);
            Globals.Menu.Draw(MySpriteBatch);

            MySpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
