/*
 * Runs the game's overlay menus: a single CurrentMenu value picks the active screen, and each Load
 * method sets it, rebuilds or clears MenuItems and sizes the panel through PanelContentWidth and
 * PanelContentHeight. Update is called once per frame and acts on edge-triggered input, meaning a
 * button that is pressed now but was not pressed the frame before. It moves the selection in list
 * menus, runs the selected item's handler, and changes options or the menu. Draw then paints a
 * translucent panel centred from those sizes and the parts of the current screen. Leaving the game
 * waits for a playing sound to stop before a black frame and Exit.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace TorveFen
{
    public class CGameMenu
    {
        #region Properties

        /// <summary>
        /// Maps a content row to a screen Y: panel top, plus vertical padding, plus row times
        /// GridSize. With PanelY 200, row 2 gives 200 + 20 + 80 = 300. PanelY depends on
        /// PanelHeight, so every row moves when a Load method changes the content height.
        /// </summary>
        public int Grid2PixelY(int GridY)
        {
            return PanelY + PanelPaddingVertical + GridY * GridSize;
        }

        /// <summary>
        /// Content height counted in GridSize rows. The getter uses integer division, so a height
        /// set directly in pixels reads back rounded down. LoadGameOverMenu sets 16 + 11 * 40 =
        /// 456, which reads as 11 rows.
        /// </summary>
        public int PanelContentGridHeight
        {
            get
            {
                return PanelContentHeight / GridSize;
            }
            set
            {
                PanelContentHeight = value * GridSize;
            }
        }

        /// <summary>
        /// Content width plus the horizontal padding on both sides. Content of 640 gives a
        /// 720-pixel panel.
        /// </summary>
        public int PanelWidth
        {
            get
            {
                return PanelContentWidth + 2 * PanelPaddingHorizontal;
            }
        }

        public int PanelHeight
        {
            get
            {
                return PanelContentHeight + 2 * PanelPaddingVertical;
            }
        }

        /// <summary>
        /// Centres the panel horizontally. Integer division drops an odd leftover pixel.
        /// </summary>
        public int PanelX
        {
            get
            {
                return (Constants.ScreenWidth - PanelWidth) / 2;
            }
        }

        /// <summary>
        /// On the title screen (no game running and the main menu open) the panel sits low, with
        /// its bottom edge TitleY + 25 pixels above the screen bottom, which leaves room for the
        /// title image. Every other screen centres the panel vertically.
        /// </summary>
        public int PanelY
        {
             get
            {
                if (Gameplay.GameplayState == EGameplayState.NoGame && CurrentMenu == ECurrentMenu.Main)
                {
                    return Constants.ScreenHeight - (TitleY + 25) - PanelHeight;
                }
                else
                {
                    return (Constants.ScreenHeight - PanelHeight) / 2;
                }
            }
        }

        /// <summary>
        /// Rebuilt from the current properties on each access, so it always reflects the latest
        /// panel size and menu state.
        /// </summary>
        public Rectangle PanelRectangle
        {
            get
            {
                return new Rectangle(PanelX, PanelY, PanelWidth, PanelHeight);
            }
        }

        #endregion Properties

        #region Fields

        // User interface parameters.

        public const int GridSize = 40;
        /// <summary>
        /// Gap between the panel edge and its content. PanelPaddingVertical is also reused as the
        /// character limit for names in the high-score table.
        /// </summary>
        public const int PanelPaddingVertical = 20;
        public const int PanelPaddingHorizontal = 40;
        /// <summary>
        /// First content row of the item list. Every shown loader resets it to 0.
        /// </summary>
        private int MenuItemsGridY = 0;
        /// <summary>
        /// Index into MenuItems for the Main and Options screens. On the Options screen, Update and
        /// Draw also switch on its raw value to decide which setting the left and right keys
        /// change.
        /// </summary>
        private int SelectedIndex = 0;

        public ECurrentMenu MenuBeforeHiding = ECurrentMenu.None;
        /// <summary>
        /// Set by LoadOptionsMenu to whatever menu was active when it was called.
        /// </summary>
        public ECurrentMenu MenuBeforeOptions = ECurrentMenu.None;
        /// <summary>
        /// None hides the menu. Update and Draw then return early, and only the animation keeps
        /// running.
        /// </summary>
        public ECurrentMenu CurrentMenu = ECurrentMenu.None;

        /// <summary>
        /// Countdown in frames before a held left or right key repeats a volume step. It is shared
        /// by both keys.
        /// </summary>
        private int MenuWaitToRepeatKeyCounter = 0;
        /// <summary>
        /// Only the Main and Options screens fill this list. Every other Load method clears it, so
        /// Draw's item loop draws nothing on those screens.
        /// </summary>
        private List<SMenuItem> MenuItems = new List<SMenuItem>();

        public int TitleY = 80;

        // Colors.

        private Color ShadowColor = new Color(50, 50, 50);
        /// <summary>
        /// Secondary text colour, used for high-score entries and credit section titles.
        /// </summary>
        private Color TextColor = Color.LightBlue;
        private Color TextColor2 = new Color(221, 255, 150);
        private Color TextColorDisabled = Color.Gray;
        private Color HelpTagsTextColor = new Color(255, 200, 0);
        /// <summary>
        /// Black with alpha 220, so the panel darkens the scene behind it without hiding it.
        /// </summary>
        private Color PanelColor = new Color(Color.Black, 220);

        // Sound handle.

        public static SoundEffectInstance LastPlayingSound = null;
        /// <summary>
        /// Once true, Update does nothing else each frame until the exit condition is met.
        /// </summary>
        private bool WaitingSoundToExit = false;

        #endregion Fields

        #region Updating

        /// <summary>
        /// Pixel offset of text shadows. The small fonts use this divided by 1.2, about 4.17
        /// pixels.
        /// </summary>
        private const int ShadowDistance = 5;
        /// <summary>
        /// Radians, kept in the range up to 2π by UpdateAnimation. Its sine sways the selected item
        /// sideways.
        /// </summary>
        private double AnimationAngle = 0;
        private const int SeparationBetweenButtonAndText = 10;

        private int PanelContentHeight = 0;
        private int PanelContentWidth = 0;

        /// <summary>
        /// Width of the widest options label that has a value next to it. The value column starts
        /// just past it.
        /// </summary>
        private int LongestOptionWithValueStringWidth = 0;

        /// <summary>
        /// Size at which each background is drawn in the picker grid, whatever the texture's own
        /// size.
        /// </summary>
        private const int BackgroundThumbnailWidth = 160;
        private const int BackgroundThumbnailHeight = 90;
        private const int ThumbnailSeparation = 40;

        /// <summary>
        /// Chooses both the button drawn on the high-score screen and the key that leaves it: A
        /// (Continue) after a finished game, B (Back) from the main menu.
        /// </summary>
        private bool HighScoreMenu_FromEndGame = false;
        /// <summary>
        /// Chooses both the button and the key on the help screen: A (Play) starts the game, while
        /// B (Back) returns to the main menu.
        /// </summary>
        private bool HelpRulesMenu_FromNewGame = false;

        /// <summary>
        /// Column and row of the highlighted cell in Textures.Backgrounds, the picker's
        /// two-dimensional grid.
        /// </summary>
        private int BackgroundMenuSelectedX = 0;
        private int BackgroundMenuSelectedY = 0;

        /// <summary>
        /// Runs on load and again on every frame of the main menu, so the unlock entry disappears
        /// as soon as IsTrial turns false. It then resizes the panel so the width fits the widest
        /// entry and there is one row per entry.
        /// </summary>
        private void SetMainMenuAccordingToIsTrial()
        {
            if (!Globals.IsTrial)
            {
                // Removes only the first matching entry and stops, since the list holds at most
                // one unlock entry.
                for (int i = 0; i < MenuItems.Count; i++)
                {
                    if (MenuItems[i].Text == Texts.MainMenu_UnlockFullGame)
                    {
                        // The list shrinks by one here; if the removed entry was selected, the
                        // selection is reset rather than left on the item below it, and a
                        // selection below it moves up with its entry.
                        MenuItems.RemoveAt(i);
                        if (SelectedIndex == i)
                        {
                            SetMainMenuInitialSelectedIndex();
                        }
                        else if (SelectedIndex > i)
                        {
                            SelectedIndex--;
                        }
                        break;
                    }
                }
            }

            // The width is reset before taking the maximum. An empty list leaves the width at 0.
            PanelContentWidth = 0;
            foreach (SMenuItem MenuItem in MenuItems)
            {
                if (Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(MenuItem.Text).X) > PanelContentWidth)
                {
                    PanelContentWidth = Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(MenuItem.Text).X);
                }
            }
            // For example, eight entries while a game is running, or seven once the unlock entry
            // has been removed.
            PanelContentGridHeight = MenuItems.Count;
        }

        /// <summary>
        /// Selects the first entry, or the second if the first is disabled. The list must already
        /// hold the entries. LoadMainMenu creates every entry with Disabled false, so there the
        /// result is 0.
        /// </summary>
        private void SetMainMenuInitialSelectedIndex()
        {
            SelectedIndex = 0;
            if (MenuItems[SelectedIndex].Disabled)
            {
                SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Adds a fixed step each call and subtracts 2π once the angle passes it, which keeps the
        /// angle small while the sine repeats seamlessly.
        /// </summary>
        public void UpdateAnimation()
        {
            AnimationAngle += Constants.MenuAnimationAngleVelocity;
            if (AnimationAngle > 2 * Math.PI)
            {
                AnimationAngle -= 2 * Math.PI;
            }
        }

        /// <summary>
        /// Set in LoadGameOverMenu. It picks the banner texture, adds the notice line and extra
        /// panel height, and decides whether A opens name entry.
        /// </summary>
        private bool GameOverMenuNewHighScore = false;
        /// <summary>
        /// Kept so the keyboard callback can end the same asynchronous operation that the game-over
        /// screen started.
        /// </summary>
        private IAsyncResult ShowKeyboardInputIAsyncResult;

        /// <summary>
        /// Per-frame menu logic. The order matters: animation first, then the exit wait, then the
        /// None check, then selection movement, and finally the handling for the current screen.
        /// Returning right after a move or an executed item stops the same frame's input from being
        /// handled twice.
        /// </summary>
        public void Update()
        {
            UpdateAnimation();

            if (WaitingSoundToExit)
            {
                // When the wait was set by the main menu's Exit entry, no new sound is created
                // there, so whatever LastPlayingSound last held, or null, decides when the exit
                // happens.
                if (LastPlayingSound == null || LastPlayingSound.IsDisposed || LastPlayingSound.State == SoundState.Stopped)
                {
                    // Fade.
                    Globals.GameInstance.GraphicsDevice.Clear(Color.Black);
                    // Draws one black frame directly, outside the normal Draw, so the screen goes
                    // black before the game exits.
                    Globals.GameInstance.GraphicsDevice.Present();

                    Globals.GameInstance.Exit();
                }
                // Keeps returning every frame while the sound plays, so no menu input is handled
                // during the wait.
                return;
            }

            if (CurrentMenu == ECurrentMenu.None)
            {
                return;
            }

            #region Menu Movement

            // Up and down move the selection only on the two list screens. The move is skipped
            // while left or right is held, so adjusting a volume bar does not also change rows.
            if (MenuItems.Count > 0)
            {
                if (CurrentMenu == ECurrentMenu.Main || CurrentMenu == ECurrentMenu.Options)
                {
                    if (!Input.PressedState.MenuLeft && !Input.PressedState.MenuRight)
                    {
                        // Wraps from the top to the last entry and skips a single disabled entry.
                        // The second wrap check covers a skip past index 0. With 8 entries,
                        // selection 1 and entry 0 disabled: 1 → 0 (disabled) → -1 → 7.
                        if (Input.IntermittentMenuUp)
                        {
                            SelectedIndex--;
                            if (SelectedIndex < 0)
                            {
                                SelectedIndex = MenuItems.Count - 1;
                            }
                            if (MenuItems[SelectedIndex].Disabled)
                            {
                                SelectedIndex--;
                            }
                            if (SelectedIndex < 0)
                            {
                                SelectedIndex = MenuItems.Count - 1;
                            }
                            Sounds.MenuMove.Play();
                            // Returning stops an A press in the same frame from running the newly
                            // selected entry.
                            return;
                        }
                        else if (Input.IntermittentMenuDown)
                        {
                            // Mirror of the up case. With 8 entries, 7 wraps to 0, and if entry 0
                            // is disabled the selection moves on to 1.
                            SelectedIndex++;
                            if (SelectedIndex > MenuItems.Count - 1)
                            {
                                SelectedIndex = 0;
                            }
                            if (MenuItems[SelectedIndex].Disabled)
                            {
                                SelectedIndex++;
                            }
                            if (SelectedIndex > MenuItems.Count - 1)
                            {
                                SelectedIndex = 0;
                            }
                            Sounds.MenuMove.Play();
                            return;
                        }
                    }
                }
            }

            #endregion Menu Movement

            switch (CurrentMenu)
            {

                #region Main Menu

                case ECurrentMenu.Main:
                    // Re-evaluates the trial state each frame, so buying the full game while on
                    // this menu removes the unlock entry right away.
                    SetMainMenuAccordingToIsTrial();

                    if ((Input.PressedState.MenuStart && !Input.PreviousPressedState.MenuStart) || (Input.PressedState.MenuBOrBack && !Input.PreviousPressedState.MenuBOrBack))
                    {
                        // Start or Back resumes only when a game exists. On the title screen these
                        // keys do nothing.
                        if (Gameplay.GameplayState != EGameplayState.NoGame)
                        {
                            Sounds.MenuSelect.Play();
                            MainMenu_ContinueGameEventHandler();
                        }
                    }

                    if (Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA)
                    {
                        // Runs the selected entry's handler. Handlers may replace MenuItems and
                        // CurrentMenu, so the method returns at once instead of falling through.
                        MenuItems[SelectedIndex].Execute();
                        return;
                    }
                    break;

                #endregion Main Menu

                case ECurrentMenu.NewGameConfirmation:
                    if (Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA)
                    {
                        Sounds.MenuSelect.Play();
                        // Goes through NewGame_EventHandler, so a first-time player may see the
                        // help screen before the game starts.
                        NewGame_EventHandler();
                    }
                    else if (Input.PressedState.MenuBOrBack && !Input.PreviousPressedState.MenuBOrBack)
                    {
                        Sounds.MenuSelect.Play();
                        LoadMainMenu();
                    }
                    break;

                #region Exit Confirmation Menu

                case ECurrentMenu.ExitConfirmation:
                    if (Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA)
                    {
                        // A separate instance is created so its state can be polled, since the
                        // plain Play used elsewhere gives no handle. The game exits once this
                        // confirmation sound has finished.
                        LastPlayingSound = Sounds.MenuSelect.CreateInstance();
                        LastPlayingSound.Play();
                        WaitingSoundToExit = true;
                    }
                    else if (Input.PressedState.MenuBOrBack && !Input.PreviousPressedState.MenuBOrBack)
                    {
                        Sounds.MenuSelect.Play();
                        LoadMainMenu();
                    }
                    break;

                #endregion Exit Confirmation Menu

                case ECurrentMenu.GameOver:
                    if (Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA)
                    {
                        if (GameOverMenuNewHighScore)
                        {
                            Sounds.MenuSelect.Play();
                            // Opens the system keyboard asynchronously, prefilled with the
                            // gamertag. The menu stays on the game-over screen until
                            // ShowKeyboardInputCallBack stores the score and switches to the
                            // high-score table.
                            ShowKeyboardInputIAsyncResult = Guide.BeginShowKeyboardInput(Input.LastUsedPlayerIndex, Texts.NewHighScoreNotice, Texts.EnterNameForHighScore, GetPlayerGamertag(), new AsyncCallback(ShowKeyboardInputCallBack), null);
                        }
                        else
                        {
                            Sounds.MenuSelect.Play();
                            // The state is cleared before LoadMainMenu, so the Continue entry is
                            // not added and the title-screen layout is used.
                            Gameplay.GameplayState = EGameplayState.NoGame;
                            LoadMainMenu();
                        }
                    }
                    break;

                #region Options Menu

                case ECurrentMenu.Options:
                    if (Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA)
                    {
                        // Entries 0 and 1 (volumes) are created with a null handler. They are
                        // changed only through the left and right keys below.
                        MenuItems[SelectedIndex].Execute();
                        return;
                    }
                    else if ((Input.PressedState.MenuBOrBack && !Input.PreviousPressedState.MenuBOrBack))
                    {
                        Sounds.MenuSelect.Play();
                        // Options are saved only when leaving through this path or the Back entry.
                        OptionsMenu_BackAndSaveEventHandler();
                        return;
                    }

                    // Counts down once per frame, whether or not a key is held.
                    if (MenuWaitToRepeatKeyCounter > 0)
                    {
                        MenuWaitToRepeatKeyCounter--;
                    }
                    switch (SelectedIndex)
                    {
                        case 0:
                        case 1:
                            if (Input.PressedState.MenuLeft)
                            {
                                // Acts on a fresh press, or on a held key once the countdown has
                                // reached 0. A fresh press arms the long pause and each repeat
                                // arms the short one, so holding gives one step, a longer wait,
                                // then steady steps.
                                if ((!Input.PreviousPressedState.MenuLeft) || (Input.PreviousPressedState.MenuLeft && MenuWaitToRepeatKeyCounter == 0))
                                {
                                    MenuWaitToRepeatKeyCounter = (!Input.PreviousPressedState.MenuLeft) ? Constants.MenuWaitToRepeatKeyLongPause : Constants.MenuWaitToRepeatKeyShortPause;
                                    // Volume bars are clamped to the range 0 to
                                    // Constants.TotalVolumeBars. The move sound plays only when
                                    // the value actually changed.
                                    if (SelectedIndex == 0 && Globals.Options.SoundVolumeBars > 0)
                                    {
                                        Globals.Options.SoundVolumeBars--;
                                        Sounds.MenuMove.Play();
                                    }
                                    if (SelectedIndex == 1 && Globals.Options.MusicVolumeBars > 0)
                                    {
                                        Globals.Options.MusicVolumeBars--;
                                        Sounds.MenuMove.Play();
                                    }
                                    // Pushes the new levels to the engine at once so the change is
                                    // heard while adjusting. Saving waits until the menu is left.
                                    SoundEffect.MasterVolume = Globals.Options.SoundVolumeFactor;
                                    MediaPlayer.Volume = Globals.Options.MusicVolumeFactor;
                                    return;
                                }
                            }
                            if (Input.PressedState.MenuRight)
                            {
                                if ((!Input.PreviousPressedState.MenuRight) || (Input.PreviousPressedState.MenuRight && MenuWaitToRepeatKeyCounter == 0))
                                {
                                    MenuWaitToRepeatKeyCounter = (!Input.PreviousPressedState.MenuRight) ? Constants.MenuWaitToRepeatKeyLongPause : Constants.MenuWaitToRepeatKeyShortPause;
                                    if (SelectedIndex == 0 && Globals.Options.SoundVolumeBars < Constants.TotalVolumeBars)
                                    {
                                        Globals.Options.SoundVolumeBars++;
                                        Sounds.MenuMove.Play();
                                    }
                                    if (SelectedIndex == 1 && Globals.Options.MusicVolumeBars < Constants.TotalVolumeBars)
                                    {
                                        Globals.Options.MusicVolumeBars++;
                                        Sounds.MenuMove.Play();
                                    }
                                    SoundEffect.MasterVolume = Globals.Options.SoundVolumeFactor;
                                    MediaPlayer.Volume = Globals.Options.MusicVolumeFactor;
                                    return;
                                }
                            }
                            break;
                        // Cases 2 to 5 follow the entry order set in LoadOptionsMenu. A fresh left
                        // or right toggles the setting, the same as pressing A on that entry.
                        // Reordering those entries means updating these cases and the value column
                        // in Draw.
                        case 2:
                            if ((Input.PressedState.MenuLeft && !Input.PreviousPressedState.MenuLeft) || (Input.PressedState.MenuRight && !Input.PreviousPressedState.MenuRight))
                            {
                                Sounds.MenuSelect.Play();
                                Globals.Options.CursorAnimationEnabled = !Globals.Options.CursorAnimationEnabled;
                            }
                            break;
                        case 3:
                            if ((Input.PressedState.MenuLeft && !Input.PreviousPressedState.MenuLeft) || (Input.PressedState.MenuRight && !Input.PreviousPressedState.MenuRight))
                            {
                                Sounds.MenuSelect.Play();
                                Globals.Options.VibrationEnabled = !Globals.Options.VibrationEnabled;
                            }
                            break;
                        case 4:
                            if ((Input.PressedState.MenuLeft && !Input.PreviousPressedState.MenuLeft) || (Input.PressedState.MenuRight && !Input.PreviousPressedState.MenuRight))
                            {
                                Sounds.MenuSelect.Play();
                                Globals.Options.ShowNext = !Globals.Options.ShowNext;
                            }
                            break;
                        case 5:
                            if ((Input.PressedState.MenuLeft && !Input.PreviousPressedState.MenuLeft) || (Input.PressedState.MenuRight && !Input.PreviousPressedState.MenuRight))
                            {
                                Sounds.MenuSelect.Play();
                                Globals.Options.PiecesBalls = !Globals.Options.PiecesBalls;
                            }
                            break;
                    }

                    break;

                #endregion Options Menu

                #region Background Menu

                case ECurrentMenu.Background:
                    if (Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA)
                    {
                        Sounds.MenuSelect.Play();
                        // Both the texture and its file name are stored in the options. They are
                        // written to storage only when the options menu is later left through
                        // Back.
                        Globals.Options.BackgroundTexture = Textures.Backgrounds[BackgroundMenuSelectedX, BackgroundMenuSelectedY].Texture;
                        Globals.Options.BackgroundFileName = Textures.Backgrounds[BackgroundMenuSelectedX, BackgroundMenuSelectedY].FileName;
                        // Passing false keeps SelectedIndex, so the options screen comes back with
                        // the background entry still highlighted.
                        LoadOptionsMenu(false);
                    }
                    else if (Input.PressedState.MenuBOrBack && !Input.PreviousPressedState.MenuBOrBack)
                    {
                        Sounds.MenuSelect.Play();
                        LoadOptionsMenu(false);
                    }
                    else
                    {
                        // Each axis wraps around independently using the array's upper bounds.
                        // Several directions in one frame all apply, but the move sound plays only
                        // once.
                        bool bPlayMoveSound = false;
                        if (Input.IntermittentMenuLeft)
                        {
                            bPlayMoveSound = true;
                            BackgroundMenuSelectedX--;
                            if (BackgroundMenuSelectedX < 0)
                            {
                                BackgroundMenuSelectedX = Textures.Backgrounds.GetUpperBound(0);
                            }
                        }
                        if (Input.IntermittentMenuRight)
                        {
                            bPlayMoveSound = true;
                            BackgroundMenuSelectedX++;
                            if (BackgroundMenuSelectedX > Textures.Backgrounds.GetUpperBound(0))
                            {
                                BackgroundMenuSelectedX = 0;
                            }
                        }
                        if (Input.IntermittentMenuUp)
                        {
                            bPlayMoveSound = true;
                            BackgroundMenuSelectedY--;
                            if (BackgroundMenuSelectedY < 0)
                            {
                                BackgroundMenuSelectedY = Textures.Backgrounds.GetUpperBound(1);
                            }
                        }
                        if (Input.IntermittentMenuDown)
                        {
                            bPlayMoveSound = true;
                            BackgroundMenuSelectedY++;
                            if (BackgroundMenuSelectedY > Textures.Backgrounds.GetUpperBound(1))
                            {
                                BackgroundMenuSelectedY = 0;
                            }
                        }
                        if (bPlayMoveSound)
                        {
                            Sounds.MenuMove.Play();
                        }
                    }
                    break;

                #endregion Background Menu

                #region Credits Menu

                case ECurrentMenu.Credits:
                    if (Input.PressedState.MenuBOrBack && !Input.PreviousPressedState.MenuBOrBack)
                    {
                        Sounds.MenuSelect.Play();
                        LoadMainMenu();
                    }
                    break;

                #endregion Credits Menu

                #region High Scores Menu

                case ECurrentMenu.HighScores:
                    // Accepts only the key whose button Draw shows: A after a finished game, B
                    // otherwise.
                    if ((HighScoreMenu_FromEndGame && Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA) || (!HighScoreMenu_FromEndGame && (Input.PressedState.MenuBOrBack && !Input.PreviousPressedState.MenuBOrBack)))
                    {
                        Sounds.MenuSelect.Play();
                        LoadMainMenu();
                    }
                    break;
                #endregion High Scores Menu

                #region Help Rules Menu

                case ECurrentMenu.HelpRules:
                    // When reached from New Game, only A works, and it hides the menu before
                    // starting play. From the main menu, only B (back) works.
                    if (HelpRulesMenu_FromNewGame && Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA)
                    {
                        Sounds.MenuSelect.Play();
                        DisableMenu();
                        Gameplay.StartNewGame();
                    }
                    else if (!HelpRulesMenu_FromNewGame && (Input.PressedState.MenuBOrBack && !Input.PreviousPressedState.MenuBOrBack))
                    {
                        Sounds.MenuSelect.Play();
                        LoadMainMenu();
                    }
                    break;
                #endregion Help Rules Menu

                #region Demo AD For High Scores Menu

                case ECurrentMenu.DemoAdForHighScores:
                    // Once the full game is unlocked, this screen closes itself on the next frame.
                    // The back key here is MenuB alone, not MenuBOrBack.
                    if (!Globals.IsTrial)
                    {
                        LoadMainMenu();
                    }
                    else
                    {
                        if (Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA)
                        {
                            Sounds.MenuSelect.Play();
                            ShowBuy();
                        }
                        else if (Input.PressedState.MenuB && !Input.PreviousPressedState.MenuB)
                        {
                            Sounds.MenuSelect.Play();
                            LoadMainMenu();
                        }
                    }
                    break;

                #endregion Demo AD For High Scores Menu

                #region Demo AD For Movement Limit

                case ECurrentMenu.DemoAdForMovementLimit:
                    if (!Globals.IsTrial)
                    {
                        // After unlocking, the menu is hidden and the interrupted game carries on.
                        DisableMenu();
                    }
                    else
                    {
                        if (Input.PressedState.MenuA && !Input.PreviousPressedState.MenuA)
                        {
                            Sounds.MenuSelect.Play();
                            ShowBuy();
                        }
                        else if (Input.PressedState.MenuB && !Input.PreviousPressedState.MenuB)
                        {
                            Sounds.MenuSelect.Play();
                            // Declining abandons the current game, so the main menu opens without
                            // a Continue entry.
                            Gameplay.GameplayState = EGameplayState.NoGame;
                            LoadMainMenu();
                        }
                    }
                    break;

                #endregion Demo AD For Movement Limit

            }
        }

        #endregion Updating

        #region Drawing

        /// <summary>
        /// Moves the text down 3 pixels, then draws a grey copy offset by ShadowDistance, with the
        /// real text on top. Vector2 is a struct passed by value, so the caller's location is
        /// unchanged.
        /// </summary>
        public void DrawStringWithShadow(SpriteBatch MySpriteBatch, string Text, Vector2 Location, Color TextColor)
        {
            Location.Y += 3;

            MySpriteBatch.DrawString(Textures.MenuSpriteFont, Text, Location + new Vector2(ShadowDistance, ShadowDistance), ShadowColor);
            MySpriteBatch.DrawString(Textures.MenuSpriteFont, Text, Location, TextColor);
        }

        /// <summary>
        /// Same shadow layout, but each character is placed NumberWidth apart through
        /// Gameplay.DrawStringMonospaced, so columns of digits line up.
        /// </summary>
        public void DrawStringWithShadowMonospaced(SpriteBatch MySpriteBatch, string Text, Vector2 Location, Color TextColor, int NumberWidth)
        {
            Location.Y += 3;

            Gameplay.DrawStringMonospaced(MySpriteBatch, Textures.MenuSpriteFont, Text, Location + new Vector2(ShadowDistance, ShadowDistance), NumberWidth, ShadowColor);
            Gameplay.DrawStringMonospaced(MySpriteBatch, Textures.MenuSpriteFont, Text, Location, NumberWidth, TextColor);
        }

        public void DrawStringWithShadowBold(SpriteBatch MySpriteBatch, string Text, Vector2 Location, Color TextColor)
        {
            Location.Y += 3;

            MySpriteBatch.DrawString(Textures.MenuBoldSpriteFont, Text, Location + new Vector2(ShadowDistance, ShadowDistance), ShadowColor);
            MySpriteBatch.DrawString(Textures.MenuBoldSpriteFont, Text, Location, TextColor);
        }

        /// <summary>
        /// Shifts left by half the regular font's measured width, so Location marks the text's
        /// centre. A 200-pixel string at X 640 starts at 540.
        /// </summary>
        public void DrawStringWithShadowCenteredInPoint(SpriteBatch MySpriteBatch, string Text, Vector2 Location, Color TextColor)
        {
            Location.X -= Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(Text).X / 2);
            DrawStringWithShadow(MySpriteBatch, Text, Location, TextColor);
        }

        /// <summary>
        /// Small-font variant with no 3-pixel downward shift and a shadow offset of about 4.17
        /// pixels.
        /// </summary>
        public void DrawSmallStringWithShadow(SpriteBatch MySpriteBatch, string Text, Vector2 Location, Color TextColor)
        {
            MySpriteBatch.DrawString(Textures.MenuSmallSpriteFont, Text, Location + new Vector2(ShadowDistance / 1.2f, ShadowDistance / 1.2f), ShadowColor);
            MySpriteBatch.DrawString(Textures.MenuSmallSpriteFont, Text, Location, TextColor);
        }

        public void DrawSmallStringWithShadowBold(SpriteBatch MySpriteBatch, string Text, Vector2 Location, Color TextColor)
        {
            MySpriteBatch.DrawString(Textures.MenuSmallBoldSpriteFont, Text, Location + new Vector2(ShadowDistance / 1.2f, ShadowDistance / 1.2f), ShadowColor);
            MySpriteBatch.DrawString(Textures.MenuSmallBoldSpriteFont, Text, Location, TextColor);
        }

        public void DrawSmallStringWithShadowCenteredInPoint(SpriteBatch MySpriteBatch, string Text, Vector2 Location, Color TextColor)
        {
            Location.X -= Convert.ToInt32(Textures.MenuSmallSpriteFont.MeasureString(Text).X / 2);
            DrawSmallStringWithShadow(MySpriteBatch, Text, Location, TextColor);
        }

        /// <summary>
        /// Moved down 11 pixels so the bullet sits level with a line of small text drawn at the
        /// same Location.
        /// </summary>
        public void DrawSmallBulletWithShadow(SpriteBatch MySpriteBatch, Vector2 Location, Color BulletColor)
        {
            Location.Y += 11;

            MySpriteBatch.Draw(Textures.Bullet, Location + new Vector2(ShadowDistance / 1.2f, ShadowDistance / 1.2f), ShadowColor);
            MySpriteBatch.Draw(Textures.Bullet, Location, BulletColor);
        }

        /// <summary>
        /// Widest of the given strings in the regular menu font, rounded to an int. With no strings
        /// it returns 0.
        /// </summary>
        public int GetLongestStringWidth(params string[] Texts)
        {
            float LongestStringWidth = 0;
            foreach (string Text in Texts)
            {
                if (Textures.MenuSpriteFont.MeasureString(Text).X > LongestStringWidth)
                {
                    LongestStringWidth = Textures.MenuSpriteFont.MeasureString(Text).X;
                }
            }
            return Convert.ToInt32(LongestStringWidth);
        }

        public void DrawButtonWithString(SpriteBatch MySpriteBatch, Texture2D ButtonTexture, string Text, bool Disabled, Vector2 Location)
        {
            // Only the A button has a greyed texture. Any other disabled button keeps its texture,
            // and only its text turns grey.
            if (ButtonTexture == Textures.ButtonA)
            {
                if (Disabled)
                {
                    ButtonTexture = Textures.ButtonA_BN;
                }
            }
            MySpriteBatch.Draw(ButtonTexture, Location, Color.White);
            DrawStringWithShadow(MySpriteBatch, Text, Location + new Vector2(ButtonTexture.Width + SeparationBetweenButtonAndText, 0), (Disabled) ? TextColorDisabled : Color.White);
        }

        /// <summary>
        /// Measures with ButtonA's width for every button. Callers also use this result to centre B
        /// buttons.
        /// </summary>
        public int GetButtonWithStringWidth(string Text)
        {
            return Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(Text).X) + SeparationBetweenButtonAndText + Textures.ButtonA.Width;
        }

        /// <summary>
        /// Draws the panel first so everything else appears on top of it. Each later block is
        /// guarded by CurrentMenu, and the item loop draws only when MenuItems has entries, so one
        /// call paints just the current screen.
        /// </summary>
        public void Draw(SpriteBatch MySpriteBatch)
        {
            if (CurrentMenu == ECurrentMenu.None)
            {
                return;
            }

            Rectangle PanelRect = PanelRectangle;

            MySpriteBatch.Draw(Textures.White, PanelRect, PanelColor);

            if (Gameplay.GameplayState == EGameplayState.NoGame && CurrentMenu == ECurrentMenu.Main)
            {
                MySpriteBatch.Draw(Textures.Title, new Vector2((Constants.ScreenWidth - Textures.Title.Width) / 2, TitleY), Color.White);
            }

            #region Menu Items

            for (int i = 0; i < MenuItems.Count; i++)
            {
                int MenuItemGridY = MenuItemsGridY + i;

                // Draw color.
                Color DrawColor = Color.White;
                // The selected entry is orange, but a disabled entry stays grey even when it is
                // selected.
                if (i == SelectedIndex)
                {
                    DrawColor = new Color(255, 200, 0);
                }
                if (MenuItems[i].Disabled)
                {
                    DrawColor = TextColorDisabled;
                }

                // Position.
                string Text = MenuItems[i].Text;
                // Centres using the font that will actually draw the text: bold for the selected
                // entry, regular for the others. This keeps the wider bold text centred.
                Vector2 Location = new Vector2((Constants.ScreenWidth - Convert.ToInt32(((i == SelectedIndex) ? Textures.MenuBoldSpriteFont : Textures.MenuSpriteFont).MeasureString(Text).X)) / 2, Grid2PixelY(MenuItemGridY));
                if (CurrentMenu == ECurrentMenu.Options)
                {
                    // Options labels are left-aligned, so the value column to their right has a
                    // fixed start.
                    Location.X = PanelRectangle.Left + PanelPaddingHorizontal;
                }
                if (i == SelectedIndex)
                {
                    // Sways the selected entry left and right by up to MenuAnimationRadius pixels,
                    // following the sine of AnimationAngle.
                    Location.X += (float)(Math.Sin(AnimationAngle) * Constants.MenuAnimationRadius);
                }

                // Display item string.
                if (i == SelectedIndex)
                {
                    DrawStringWithShadowBold(MySpriteBatch, Text, Location, DrawColor);
                }
                else
                {
                    DrawStringWithShadow(MySpriteBatch, Text, Location, DrawColor);
                }

                // Display option format specific controls.

                if (CurrentMenu == ECurrentMenu.Options)
                {
                    // The value column starts two paddings past the panel's left edge plus the
                    // widest label. LoadOptionsMenu reserved one padding plus the label width plus
                    // the bar strip, so the bars end one padding short of the panel's right edge.
                    int EditValueLeft = PanelRectangle.X + PanelPaddingHorizontal + PanelPaddingHorizontal + LongestOptionWithValueStringWidth;
                    if (i == 0 || i == 1)
                    {
                        // Draws one bold "I" per volume step, spaced by the regular "I" width.
                        // Steps up to the current level are green and the rest grey. At level 3,
                        // bars 1 to 3 are green.
                        int MarkSeparation = Convert.ToInt32(Textures.MenuSpriteFont.MeasureString("I").X);
                        for (int p = 1; p <= Constants.TotalVolumeBars; p++)
                        {
                            Color MarkColor;
                            if (i == 0)
                            {
                                MarkColor = (p <= Globals.Options.SoundVolumeBars) ? Color.LightGreen : TextColorDisabled;
                            }
                            else
                            {
                                MarkColor = (p <= Globals.Options.MusicVolumeBars) ? Color.LightGreen : TextColorDisabled;
                            }
                            DrawStringWithShadowBold(MySpriteBatch, "I", new Vector2(EditValueLeft + (p - 1) * MarkSeparation, Grid2PixelY(MenuItemGridY)), MarkColor);
                        }
                    }
                    if (i == 2)
                    {
                        DrawStringWithShadow(MySpriteBatch, (Globals.Options.CursorAnimationEnabled) ? Texts.OptionsMenu_Enabled : Texts.OptionsMenu_Disabled, new Vector2(EditValueLeft, Grid2PixelY(MenuItemGridY)), Color.White);
                    }
                    if (i == 3)
                    {
                        DrawStringWithShadow(MySpriteBatch, (Globals.Options.VibrationEnabled) ? Texts.OptionsMenu_Enabled : Texts.OptionsMenu_Disabled, new Vector2(EditValueLeft, Grid2PixelY(MenuItemGridY)), Color.White);
                    }
                    if (i == 4)
                    {
                        DrawStringWithShadow(MySpriteBatch, (Globals.Options.ShowNext) ? Texts.OptionsMenu_Enabled : Texts.OptionsMenu_Disabled, new Vector2(EditValueLeft, Grid2PixelY(MenuItemGridY)), Color.White);
                    }
                    if (i == 5)
                    {
                        DrawStringWithShadow(MySpriteBatch, (Globals.Options.PiecesBalls) ? Texts.OptionsMenu_Balls : Texts.OptionsMenu_Shapes, new Vector2(EditValueLeft, Grid2PixelY(MenuItemGridY)), Color.White);
                    }
                }
            }

            #endregion Menu Items

            #region Background menu

            // Lays out thumbnails in columns 200 pixels apart (160 wide plus 40 gap) and rows 130
            // apart (90 high plus 40). The grid starts two vertical paddings below the panel top,
            // and the full texture is scaled down when a background has no thumbnail.
            if (CurrentMenu == ECurrentMenu.Background)
            {
                for (int j = 0; j <= Textures.Backgrounds.GetUpperBound(1); j++)
                {
                    for (int i = 0; i <= Textures.Backgrounds.GetUpperBound(0); i++)
                    {
                        Texture2D BackgroundTexture;
                        if (Textures.Backgrounds[i, j].ThumbnailTexture == null)
                        {
                            BackgroundTexture = Textures.Backgrounds[i, j].Texture;
                        }
                        else
                        {
                            BackgroundTexture = Textures.Backgrounds[i, j].ThumbnailTexture;
                        }
                        MySpriteBatch.Draw(BackgroundTexture, new Rectangle(PanelRectangle.X + PanelPaddingHorizontal + i * (ThumbnailSeparation + BackgroundThumbnailWidth), PanelRectangle.Y + 2 * PanelPaddingVertical + j * 130, BackgroundThumbnailWidth, BackgroundThumbnailHeight), Color.White);
                    }
                }

                // Centres the selection frame over the highlighted cell by subtracting half of the
                // size difference between the frame texture and a thumbnail.
                MySpriteBatch.Draw(Textures.SelectedBackground, new Vector2(PanelRectangle.X + PanelPaddingHorizontal - (Textures.SelectedBackground.Width - BackgroundThumbnailWidth) / 2 + BackgroundMenuSelectedX * (ThumbnailSeparation + BackgroundThumbnailWidth), PanelRectangle.Y + 2 * PanelPaddingVertical - (Textures.SelectedBackground.Height - BackgroundThumbnailHeight) / 2 + BackgroundMenuSelectedY * 130), Color.White);
            }

            #endregion Background Menu

            #region High Scores Menu

            if (CurrentMenu == ECurrentMenu.HighScores)
            {
                Color DrawColor = TextColor;

                // Digit width of "0" is used as a fixed cell width, so ranks and scores
                // right-align like a fixed-width font.
                int DigitWidth = (int)Textures.MenuSpriteFont.MeasureString("0").X;
                int ScoreWidth = (int)Textures.MenuSpriteFont.MeasureString(Texts.Score).X;
                int Left = PanelRectangle.X;
                int PositionX = Left + PanelPaddingHorizontal - DigitWidth;
                int NameX = PositionX + DigitWidth * 2 + PanelPaddingHorizontal;
                int ScoreX = PanelRectangle.Right - PanelPaddingHorizontal - ScoreWidth;

                DrawStringWithShadow(MySpriteBatch, Texts.Name, new Vector2(NameX, Grid2PixelY(0)), DrawColor);
                DrawStringWithShadow(MySpriteBatch, Texts.Score, new Vector2(ScoreX, Grid2PixelY(0)), DrawColor);

                for (int i = 0; i < Constants.MaxHighScoresCount; i++)
                {
                    int PositionY = Grid2PixelY(i + 1);

                    // Ranks right-align to three digit cells after PositionX. "10." fills all
                    // three cells, and "1." starts one cell further right.
                    int PositionRight = PositionX + DigitWidth * 3;

                    String PositionText = (i + 1).ToString() + ".";
                    DrawStringWithShadowMonospaced(MySpriteBatch, PositionText, new Vector2(PositionRight - DigitWidth * PositionText.Length, PositionY), DrawColor, DigitWidth);

                    // Ranks beyond the stored scores are still listed, but with no name or score.
                    if (i < Globals.HighScores.Count)
                    {
                        String Name = Globals.HighScores[i].Name;
                        // Names are cut to 20 characters, the value of PanelPaddingVertical.
                        if (Name.Length > PanelPaddingVertical)
                        {
                            Name = Name.Substring(0, PanelPaddingVertical);
                        }
                        String Score = Globals.HighScores[i].Score.ToString();

                        DrawStringWithShadow(MySpriteBatch, Name, new Vector2(NameX, PositionY), TextColor2);

                        // Scores right-align to the panel's inner right edge, digit by digit.
                        DrawStringWithShadowMonospaced(MySpriteBatch, Score, new Vector2(PanelRectangle.Right - PanelPaddingHorizontal - Score.Length * DigitWidth, PositionY), TextColor2, DigitWidth);
                    }
                }

                // Buttons.
                if (HighScoreMenu_FromEndGame)
                {
                    // The button sits on the last content row (row 12 of the 13 set by
                    // LoadHighScoresMenu), centred horizontally.
                    DrawButtonWithString(MySpriteBatch, Textures.ButtonA, Texts.Continue, false, new Vector2(PanelRectangle.Left + (PanelRectangle.Width - GetButtonWithStringWidth(Texts.Continue)) / 2, Grid2PixelY(PanelContentGridHeight - 1)));
                }
                else
                {
                    DrawButtonWithString(MySpriteBatch, Textures.ButtonB, Texts.Back, false, new Vector2(PanelRectangle.Left + (PanelRectangle.Width - GetButtonWithStringWidth(Texts.Back)) / 2, Grid2PixelY(PanelContentGridHeight - 1)));
                }
            }

            #endregion High Scores Menu

            #region Help Rules Menu

            if (CurrentMenu == ECurrentMenu.HelpRules)
            {
                // Fixed line height for the small font. The rule text runs from StartY, which
                // works out to panel top + 45.
                int SmallStringHeight = 28;

                int StartY = (PanelRectangle.Y + GridSize + PanelPaddingVertical) - 5 - 3 * 5 + 5;
                int StartX = PanelRectangle.X + PanelPaddingHorizontal + 5;

                int i = 0;
                int SeparationBullet = 5;

                // Three spaces push a bulleted line's text clear of the bullet. Continuation lines
                // have no prefix and start at the bullet's left edge.
                string BlankStringWithSpacesForText = "   ";
                DrawSmallBulletWithShadow(MySpriteBatch, new Vector2(StartX + SeparationBullet, StartY + i * SmallStringHeight), TextColor);
                DrawSmallStringWithShadow(MySpriteBatch, BlankStringWithSpacesForText + Texts.HelpRulesLines[0], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallStringWithShadow(MySpriteBatch, Texts.HelpRulesLines[1], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallStringWithShadow(MySpriteBatch, Texts.HelpRulesLines[2], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;

                DrawSmallBulletWithShadow(MySpriteBatch, new Vector2(StartX + SeparationBullet, StartY + i * SmallStringHeight), TextColor);
                DrawSmallStringWithShadow(MySpriteBatch, BlankStringWithSpacesForText + Texts.HelpRulesLines[3], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallStringWithShadow(MySpriteBatch, Texts.HelpRulesLines[4], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallStringWithShadow(MySpriteBatch, Texts.HelpRulesLines[5], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallStringWithShadow(MySpriteBatch, Texts.HelpRulesLines[6], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;

                DrawSmallBulletWithShadow(MySpriteBatch, new Vector2(StartX + SeparationBullet, StartY + i * SmallStringHeight), TextColor);
                DrawSmallStringWithShadow(MySpriteBatch, BlankStringWithSpacesForText + Texts.HelpRulesLines[7], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallStringWithShadow(MySpriteBatch, Texts.HelpRulesLines[8], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                
                DrawSmallBulletWithShadow(MySpriteBatch, new Vector2(StartX + SeparationBullet, StartY + i * SmallStringHeight), TextColor);
                DrawSmallStringWithShadow(MySpriteBatch, BlankStringWithSpacesForText + Texts.HelpRulesLines[9], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallStringWithShadow(MySpriteBatch, Texts.HelpRulesLines[10], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;

                DrawSmallBulletWithShadow(MySpriteBatch, new Vector2(StartX + SeparationBullet, StartY + i * SmallStringHeight), TextColor);
                DrawSmallStringWithShadow(MySpriteBatch, BlankStringWithSpacesForText + Texts.HelpRulesLines[11], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallStringWithShadow(MySpriteBatch, Texts.HelpRulesLines[12], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallBulletWithShadow(MySpriteBatch, new Vector2(StartX + SeparationBullet, StartY + i * SmallStringHeight), TextColor);
                DrawSmallStringWithShadow(MySpriteBatch, BlankStringWithSpacesForText + Texts.HelpRulesLines[13], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;

                DrawSmallBulletWithShadow(MySpriteBatch, new Vector2(StartX + SeparationBullet, StartY + i * SmallStringHeight), TextColor);
                DrawSmallStringWithShadow(MySpriteBatch, BlankStringWithSpacesForText + Texts.HelpRulesLines[14], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;
                DrawSmallStringWithShadow(MySpriteBatch, Texts.HelpRulesLines[15], new Vector2(StartX, StartY + i * SmallStringHeight), TextColor);
                i++;

                // The illustration sits in the panel's top-right corner, inset 5 pixels.
                MySpriteBatch.Draw(Textures.HelpRules, new Vector2(PanelRectangle.Right - Textures.HelpRules.Width - 5, PanelY + 5), Color.White);

                // The button is raised 5 pixels on the last of the 14 rows set by
                // LoadHelpRulesMenu, just below the 16 lines of text.
                int IntY = Grid2PixelY(PanelContentGridHeight - 1) - 5;
                if (HelpRulesMenu_FromNewGame)
                {
                    DrawButtonWithString(MySpriteBatch, Textures.ButtonA, Texts.Play, false, new Vector2(PanelRectangle.Left + (PanelRectangle.Width - GetButtonWithStringWidth(Texts.Play)) / 2, IntY));
                }
                else
                {
                    DrawButtonWithString(MySpriteBatch, Textures.ButtonB, Texts.Back, false, new Vector2(PanelRectangle.Left + (PanelRectangle.Width - GetButtonWithStringWidth(Texts.Back)) / 2, IntY));
                }
            }

            #endregion Help Rules Menu

            #region Confirmation Menu

            // Layout shared by screens that end in an A/B button pair. The background picker uses
            // it only for its Select and Back buttons.
            if (CurrentMenu == ECurrentMenu.NewGameConfirmation || CurrentMenu == ECurrentMenu.ExitConfirmation || CurrentMenu == ECurrentMenu.DemoAdForMovementLimit || CurrentMenu == ECurrentMenu.DemoAdForHighScores || CurrentMenu == ECurrentMenu.Background)
            {
                int ButtonSeparation = 100;

                string AffirmativeText = "";
                string NegativeText = "";

                switch (CurrentMenu)
                {
                    case ECurrentMenu.NewGameConfirmation:
                    case ECurrentMenu.ExitConfirmation:
                        // Both confirmation screens show the same question. Only the key handling
                        // in Update differs.
                        DrawStringWithShadow(MySpriteBatch, Texts.QuitGameQuestion, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(0)), TextColor);
                        AffirmativeText = Texts.Yes;
                        NegativeText = Texts.No;
                        break;
                    case ECurrentMenu.Background:
                        AffirmativeText = Texts.Select;
                        NegativeText = Texts.Back;
                        break;
                    case ECurrentMenu.HelpRules:
                        AffirmativeText = Texts.MainMenu;
                        NegativeText = Texts.PreviousPage;
                        break;
                    case ECurrentMenu.DemoAdForHighScores:
                        DrawStringWithShadow(MySpriteBatch, Texts.BestTimesTrialNotice1, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(0)), TextColor);
                        AffirmativeText = Texts.UnlockFullGame;
                        NegativeText = Texts.Back;
                        break;
                    case ECurrentMenu.DemoAdForMovementLimit:
                        DrawStringWithShadow(MySpriteBatch, Texts.TrialNotice1, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(0)), TextColor);
                        DrawStringWithShadow(MySpriteBatch, Texts.TrialNotice2, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(1)), TextColor);
                        AffirmativeText = Texts.UnlockFullGame;
                        NegativeText = Texts.ReturnToMainMenu;
                        break;
                }

                int ButtonY = PanelContentGridHeight - 1;
                int ButtonWidthA = GetButtonWithStringWidth(AffirmativeText);
                int ButtonWidthB = GetButtonWithStringWidth(NegativeText);

                // Centres the A and B pair with a 100-pixel gap. With panel width 600 and button
                // widths 150 and 130, x is 110, A starts at 110 and B at 600 - 110 - 130 = 360,
                // which leaves exactly 100 between them.
                int x = (PanelRectangle.Width - ButtonWidthA - ButtonWidthB - ButtonSeparation) / 2;
                int ButtonX = PanelRectangle.X + x;

                DrawButtonWithString(MySpriteBatch, Textures.ButtonA, AffirmativeText, false, new Vector2(ButtonX, Grid2PixelY(ButtonY)));

                ButtonX = PanelRectangle.Right - x - ButtonWidthB;

                DrawButtonWithString(MySpriteBatch, Textures.ButtonB, NegativeText, false, new Vector2(ButtonX, Grid2PixelY(ButtonY)));
            }

            #endregion

            #region Credits Menu

            if (CurrentMenu == ECurrentMenu.Credits)
            {
                // Section titles are in TextColor2 and names in TextColor. Adding 2 leaves a blank
                // row between sections, so the text uses rows 0 to 10 and the button row 12.
                int GridY = 0;

                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_TitleGeneral, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor2);
                GridY++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditGeneral1, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                GridY += 2;

                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_TitleGraphics, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor2);
                GridY++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditGraphics1, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                GridY++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditGraphics2, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                GridY++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditGraphics3, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                GridY++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditGraphics4, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                GridY += 2;

                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_TitleMusic, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor2);
                GridY++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditMusic1, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);

                // Button.
                int x = GetButtonWithStringWidth(Texts.Back);
                int x2 = (PanelRectangle.Width - x) / 2;
                int ButtonX = PanelRectangle.X + x2;
                DrawButtonWithString(MySpriteBatch, Textures.ButtonB, Texts.Back, false, new Vector2(ButtonX, Grid2PixelY(PanelContentGridHeight - 1)));
            }

            #endregion

            #region Game Over Menu

            if (CurrentMenu == ECurrentMenu.GameOver)
            {
                int DigitWidth = (int)Textures.MenuSpriteFont.MeasureString("0").X;

                // All unit labels start at one shared column, set by the widest unit string, so
                // the numbers to their left end at the same X.
                int LongestUnitStringWidth = GetLongestStringWidth(Texts.CongratulationsMenu_UnitLines, Texts.CongratulationsMenu_UnitBalls, Texts.CongratulationsMenu_UnitMoves, Texts.CongratulationsMenu_UnitPoints, Texts.CongratulationsMenu_UnitX);
                int UnitX = PanelRectangle.Right - PanelPaddingHorizontal - LongestUnitStringWidth;

                string sTotalLines = Gameplay.Stats_TotalLines.ToString();
                string sTotalBalls = Gameplay.Stats_TotalBalls.ToString();
                string sTotalMoves = Gameplay.Stats_TotalMoves.ToString();
                string sHighestCombo = Gameplay.Stats_HighestCombo.ToString();
                string sHighestScoringMove = Gameplay.Stats_HighestScoringMove.ToString();
                string sScore = Gameplay.Score.ToString();

                Texture2D CongratulationsTexture;
                if (GameOverMenuNewHighScore)
                {
                    CongratulationsTexture = Textures.Congratulations;
                }
                else
                {
                    CongratulationsTexture = Textures.GameOver;
                }
                // The banner is centred on the panel one GridSize below its top edge. This
                // position is computed directly and skips Grid2PixelY's padding.
                MySpriteBatch.Draw(CongratulationsTexture, new Vector2(PanelX + (PanelWidth - CongratulationsTexture.Width) / 2, PanelY + 1 * GridSize), Color.White);

                int GridY = 3;
                // Total lines.
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_TotalLines, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_UnitLines, new Vector2(UnitX, Grid2PixelY(GridY)), TextColor);
                // Each number right-aligns to just before the unit column. "123" with 20-pixel
                // digits starts 60 pixels left of UnitX.
                DrawStringWithShadowMonospaced(MySpriteBatch, sTotalLines, new Vector2(UnitX - DigitWidth * sTotalLines.Length, Grid2PixelY(GridY)), TextColor, DigitWidth);
                GridY++;
                // Total balls.
                DrawStringWithShadow(MySpriteBatch, ((Globals.Options.PiecesBalls) ? Texts.CongratulationsMenu_TotalBalls : Texts.CongratulationsMenu_TotalShapes), new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadow(MySpriteBatch, ((Globals.Options.PiecesBalls) ? Texts.CongratulationsMenu_UnitBalls : Texts.CongratulationsMenu_UnitShapes), new Vector2(UnitX, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadowMonospaced(MySpriteBatch, sTotalBalls, new Vector2(UnitX - DigitWidth * sTotalBalls.Length, Grid2PixelY(GridY)), TextColor, DigitWidth);
                GridY++;
                // Total moves.
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_TotalMoves, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_UnitMoves, new Vector2(UnitX, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadowMonospaced(MySpriteBatch, sTotalMoves, new Vector2(UnitX - DigitWidth * sTotalMoves.Length, Grid2PixelY(GridY)), TextColor, DigitWidth);
                GridY++;
                // Highest combo.
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_HighestCombo, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_UnitX, new Vector2(UnitX, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadowMonospaced(MySpriteBatch, sHighestCombo, new Vector2(UnitX - DigitWidth * sHighestCombo.Length, Grid2PixelY(GridY)), TextColor, DigitWidth);
                GridY++;
                // Highest scoring move.
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_HighestScoringMove, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_UnitPoints, new Vector2(UnitX, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadowMonospaced(MySpriteBatch, sHighestScoringMove, new Vector2(UnitX - DigitWidth * sHighestScoringMove.Length, Grid2PixelY(GridY)), TextColor, DigitWidth);
                GridY++;
                // Final score.
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_FinalScore, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadow(MySpriteBatch, Texts.CongratulationsMenu_UnitPoints, new Vector2(UnitX, Grid2PixelY(GridY)), TextColor);
                DrawStringWithShadowMonospaced(MySpriteBatch, sScore, new Vector2(UnitX - DigitWidth * sScore.Length, Grid2PixelY(GridY)), TextColor, DigitWidth);
                GridY += 2;

                // The statistics fill rows 3 to 8. The notice, when shown, goes on row 10 and
                // pushes the button from row 10 to 12, which matches the 11 or 13 rows of height
                // chosen in LoadGameOverMenu.
                if (GameOverMenuNewHighScore)
                {
                    DrawStringWithShadow(MySpriteBatch, Texts.NewHighScoreNotice, new Vector2(PanelRectangle.Left + PanelPaddingHorizontal, Grid2PixelY(GridY)), TextColor);
                    GridY += 2;
                }

                // Button.
                DrawButtonWithString(MySpriteBatch, Textures.ButtonA, Texts.Continue, false, new Vector2(PanelRectangle.Left + (PanelRectangle.Width - GetButtonWithStringWidth(Texts.Continue)) / 2, Grid2PixelY(GridY)));
            }

            #endregion Game Over Menu
        }

        #endregion Drawing

        #region Load Menus

        /// <summary>
        /// Hides every menu. Update and Draw become no-ops apart from the animation until a Load
        /// method sets a screen again.
        /// </summary>
        public void DisableMenu()
        {
            CurrentMenu = ECurrentMenu.None;
        }

        public void LoadMainMenu()
        {
            // Continue is listed only while a game exists. The unlock entry is always added here
            // and then removed by SetMainMenuAccordingToIsTrial in the full version. Pruning must
            // come before the size and initial selection are computed.
            CurrentMenu = ECurrentMenu.Main;
            MenuItems.Clear();

            if (Gameplay.GameplayState != EGameplayState.NoGame)
            {
                MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_ContinueGame, new SMenuItem.ExecuteEventHandler(MainMenu_ContinueGameEventHandler), false));
            }
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_NewGame, new SMenuItem.ExecuteEventHandler(MainMenu_NewGameEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_UnlockFullGame, new SMenuItem.ExecuteEventHandler(MainMenu_UnlockFullGameEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_HighScores, new SMenuItem.ExecuteEventHandler(MainMenu_HighScoresEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_Options, new SMenuItem.ExecuteEventHandler(MainMenu_OptionsEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_Help, new SMenuItem.ExecuteEventHandler(MainMenu_HelpEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_Credits, new SMenuItem.ExecuteEventHandler(MainMenu_CreditsEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_Exit, new SMenuItem.ExecuteEventHandler(MainMenu_ExitEventHandler), false));

            SetMainMenuAccordingToIsTrial();
            // Resets a SelectedIndex left over from the previous screen, which could point past
            // the end of the new list.
            SetMainMenuInitialSelectedIndex();
            MenuItemsGridY = 0;
        }

        public void LoadOptionsMenu(bool resetSelectedIndex)
        {
            // Item order fixes the indices that Update and Draw switch on: 0 sound, 1 music, 2
            // cursor, 3 vibration, 4 show next, 5 pieces, 6 background, 7 back.
            MenuBeforeOptions = CurrentMenu;
            CurrentMenu = ECurrentMenu.Options;
            MenuItems.Clear();
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_SoundVolume, null, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_MusicVolume, null, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_CursorAnimation, new SMenuItem.ExecuteEventHandler(OptionsMenu_CursorAnimationEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_Vibration, new SMenuItem.ExecuteEventHandler(OptionsMenu_VibrationEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_ShowNext, new SMenuItem.ExecuteEventHandler(OptionsMenu_ShowNextEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_Pieces, new SMenuItem.ExecuteEventHandler(OptionsMenu_PiecesEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_SelectBackground, new SMenuItem.ExecuteEventHandler(OptionsMenu_SelectBackgroundEventHandler), false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_Back, new SMenuItem.ExecuteEventHandler(OptionsMenu_BackAndSaveEventHandler), false));
            PanelContentGridHeight = MenuItems.Count;
            MenuItemsGridY = 0;
            // Passing false keeps the previous selection, which the background picker uses when it
            // returns here.
            if (resetSelectedIndex)
            {
                SelectedIndex = 0;
            }
            // Only labels with a value column are measured. The background and back labels do not
            // affect where the values start.
            LongestOptionWithValueStringWidth = GetLongestStringWidth(Texts.OptionsMenu_SoundVolume, Texts.OptionsMenu_MusicVolume, Texts.OptionsMenu_Vibration, Texts.OptionsMenu_CursorAnimation, Texts.OptionsMenu_ShowNext, Texts.OptionsMenu_Pieces);
            // Content width is one padding plus the widest label plus the whole bar strip. This
            // matches where Draw places the value column.
            PanelContentWidth = PanelPaddingHorizontal + LongestOptionWithValueStringWidth + Constants.TotalVolumeBars * Convert.ToInt32(Textures.MenuSpriteFont.MeasureString("I").X);

        }

        public void LoadHighScoresMenu(bool fromEndGame)
        {
            CurrentMenu = ECurrentMenu.HighScores;
            HighScoreMenu_FromEndGame = fromEndGame;
            MenuItems.Clear();
            // The table fits in 13 rows: a header, the ranks and the button row. 640 pixels of
            // content gives a 720 by 560 panel.
            PanelContentGridHeight = 13;
            PanelContentWidth = 640;
        }

        public void LoadHelpRulesMenu(bool fromNewGame)
        {
            CurrentMenu = ECurrentMenu.HelpRules;
            HelpRulesMenu_FromNewGame = fromNewGame;
            MenuItems.Clear();
            PanelContentGridHeight = 14;
            PanelContentWidth = 1024;
            // Opening help from anywhere clears the flag, so a player who has read it from the
            // main menu is not shown it again before a new game.
            if (Globals.Options.ShowHelpBeforeGame)
            {
                Globals.Options.ShowHelpBeforeGame = false;
                Globals.SaveOptions();
            }
        }

        public void LoadCreditsMenu()
        {
            CurrentMenu = ECurrentMenu.Credits;
            MenuItems.Clear();
            PanelContentGridHeight = 13;
            PanelContentWidth = GetLongestStringWidth(Texts.CreditsMenu_TitleGeneral, Texts.CreditsMenu_TitleGraphics, Texts.CreditsMenu_TitleMusic, Texts.CreditsMenu_CreditGeneral1, Texts.CreditsMenu_CreditGraphics1, Texts.CreditsMenu_CreditGraphics2, Texts.CreditsMenu_CreditGraphics3, Texts.CreditsMenu_CreditGraphics4, Texts.CreditsMenu_CreditMusic1);
        }

        public void LoadBackgroundMenu()
        {
            CurrentMenu = ECurrentMenu.Background;
            MenuItems.Clear();
            // Rows of 90-pixel thumbnails with 40-pixel gaps, turned into grid rows, plus two
            // extra rows for the top margin and the buttons. Two rows of backgrounds give (180 +
            // 40) / 40 + 2 = 7.
            PanelContentGridHeight = ((BackgroundThumbnailHeight * (Textures.Backgrounds.GetUpperBound(1) + 1) + GridSize * Textures.Backgrounds.GetUpperBound(1)) / GridSize) + 2;
            // Column widths plus one horizontal padding between each pair of columns.
            PanelContentWidth = BackgroundThumbnailWidth * (Textures.Backgrounds.GetUpperBound(0) + 1) + PanelPaddingHorizontal * Textures.Backgrounds.GetUpperBound(0);
            for (int i = 0; i <= Textures.Backgrounds.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= Textures.Backgrounds.GetUpperBound(1); j++)
                {
                    // Finds the current background by texture reference. If nothing matches, the
                    // last selection is kept. If several match, the last one found wins.
                    if (Textures.Backgrounds[i, j].Texture == Globals.Options.BackgroundTexture)
                    {
                        BackgroundMenuSelectedX = i;
                        BackgroundMenuSelectedY = j;
                    }
                }
            }
        }

        public void LoadDemoAdForMovementLimitMenu()
        {
            CurrentMenu = ECurrentMenu.DemoAdForMovementLimit;
            MenuItems.Clear();
            // Two notice rows, one blank row, then the buttons on row 3.
            PanelContentGridHeight = 4;
            PanelContentWidth = GetLongestStringWidth(Texts.TrialNotice1, Texts.TrialNotice2);
        }

        public void LoadDemoAdForBestTimesMenu()
        {
            CurrentMenu = ECurrentMenu.DemoAdForHighScores;
            MenuItems.Clear();
            PanelContentGridHeight = 3;
            // The empty string measures as zero, so the width is that of the notice line.
            PanelContentWidth = GetLongestStringWidth(Texts.BestTimesTrialNotice1, "");
        }

        public void LoadConfirmationMenu(ECurrentMenu menu)
        {
            CurrentMenu = menu;
            MenuItems.Clear();
            PanelContentGridHeight = 3;
            // Used for both the new-game and the exit confirmation. The panel width comes only
            // from the question text.
            PanelContentWidth = Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(Texts.QuitGameQuestion).X);
        }

        public void LoadGameOverMenu()
        {
            CurrentMenu = ECurrentMenu.GameOver;
            // Checked here with false and no name. The keyboard callback later calls the same
            // method with true and the entered name.
            GameOverMenuNewHighScore = Globals.CheckHighScore(false, Gameplay.Score, null);
            if (GameOverMenuNewHighScore)
            {
                Sounds.Congratulations.Play();
            }
            MenuItems.Clear();
            // Set in pixels: 16 plus 11 rows, or 13 rows with the high-score notice. 16 + 11 * 40
            // = 456, which reads back as 11 rows.
            PanelContentHeight = 16 + ((GameOverMenuNewHighScore) ? 13 : 11) * GridSize;
            PanelContentWidth = Textures.Congratulations.Width;
        }

        #endregion Load Menus

        #region Main Menu Methods

        /// <summary>
        /// In the trial, the high-score entry leads to the upgrade screen instead of the table.
        /// </summary>
        private void MainMenu_HighScoresEventHandler()
        {
            if (Globals.IsTrial)
            {
                LoadDemoAdForBestTimesMenu();
            }
            else
            {
                LoadHighScoresMenu(false);
            }
        }

        private void MainMenu_ContinueGameEventHandler()
        {
            DisableMenu();
        }

        /// <summary>
        /// With no game running, a new game starts at once. Otherwise the player must confirm,
        /// because the current game would be lost.
        /// </summary>
        private void MainMenu_NewGameEventHandler()
        {
            if (Gameplay.GameplayState == EGameplayState.NoGame)
            {
                NewGame_EventHandler();
            }
            else
            {
                LoadConfirmationMenu(ECurrentMenu.NewGameConfirmation);
            }
        }

        private void MainMenu_HelpEventHandler()
        {
            LoadHelpRulesMenu(false);
        }

        private void MainMenu_CreditsEventHandler()
        {
            LoadCreditsMenu();
        }

        private void MainMenu_OptionsEventHandler()
        {
            LoadOptionsMenu(true);
        }

        /// <summary>
        /// With no game running, the game exits without asking and without starting a new sound.
        /// The exit timing then follows LastPlayingSound's current state.
        /// </summary>
        private void MainMenu_ExitEventHandler()
        {
            if (Gameplay.GameplayState == EGameplayState.NoGame)
            {
                WaitingSoundToExit = true;
            }
            else
            {
                LoadConfirmationMenu(ECurrentMenu.ExitConfirmation);
            }
        }

        private void MainMenu_UnlockFullGameEventHandler()
        {
            ShowBuy();
        }

        #endregion Main Menu Methods

        #region New Game Methods.

        /// <summary>
        /// On the first game, the flag is cleared and saved, and the help screen opens in its Play
        /// mode before the game starts. Otherwise the game starts and the menu hides.
        /// </summary>
        public void NewGame_EventHandler()
        {
            if (Globals.Options.ShowHelpBeforeGame)
            {
                Globals.Options.ShowHelpBeforeGame = false;
                Globals.SaveOptions();
                LoadHelpRulesMenu(true);
            }
            else
            {
                Gameplay.StartNewGame();
                DisableMenu();
            }
        }

        #endregion New Game Methods.

        #region IAP Methods

        /// <summary>
        /// Returns true at once in the full version. Otherwise it opens the marketplace for the
        /// last player who used input, if that signed-in gamer may purchase. A refusal or any
        /// exception shows an error box asynchronously and returns false.
        /// </summary>
        private bool ShowBuy()
        {
            if (!Globals.IsTrial)
            {
                return true;
            }
            bool ShowMarketplaceSuccessful = true;
            try
            {
                if (Gamer.SignedInGamers[Input.LastUsedPlayerIndex].Privileges.AllowPurchaseContent)
                {
                    Guide.ShowMarketplace(Input.LastUsedPlayerIndex);
                }
                else
                {
                    ShowMarketplaceSuccessful = false;
                }
            }
            catch
            {
                ShowMarketplaceSuccessful = false;
            }
            if (!ShowMarketplaceSuccessful)
            {
                Guide.BeginShowMessageBox(Texts.CantBuyMessageBox_Title, Texts.CantBuyMessageBox_Text, new string[] { Texts.OKMessageBox_Button }, 0, MessageBoxIcon.Error, null, null);
            }
            return ShowMarketplaceSuccessful;
        }

        #endregion IAP Methods

        #region Options Menu Methods

        private void OptionsMenu_SelectBackgroundEventHandler()
        {
            LoadBackgroundMenu();
        }

        /// <summary>
        /// Each of these toggles has the same effect as pressing left or right on its options
        /// entry.
        /// </summary>
        private void OptionsMenu_VibrationEventHandler()
        {
            Globals.Options.VibrationEnabled = !Globals.Options.VibrationEnabled;
        }

        private void OptionsMenu_PiecesEventHandler()
        {
            Globals.Options.PiecesBalls = !Globals.Options.PiecesBalls;
        }

        private void OptionsMenu_ShowNextEventHandler()
        {
            Globals.Options.ShowNext = !Globals.Options.ShowNext;
        }

        private void OptionsMenu_CursorAnimationEventHandler()
        {
            Globals.Options.CursorAnimationEnabled = !Globals.Options.CursorAnimationEnabled;
        }

        /// <summary>
        /// Saves before reloading the main menu, so the new volume, toggles and background are
        /// kept.
        /// </summary>
        private void OptionsMenu_BackAndSaveEventHandler()
        {
            Globals.SaveOptions();
            LoadMainMenu();
        }

        #endregion Options Menu Methods

        #region Game Over Methods

        /// <summary>
        /// Uses the signed-in gamer's tag at the last used index. If reading it throws, it falls
        /// back to "Player " followed by the index's name.
        /// </summary>
        private string GetPlayerGamertag()
        {
            try
            {
                return Gamer.SignedInGamers[Input.LastUsedPlayerIndex].Gamertag;
            }
            catch
            {
                return "Player " + Input.LastUsedPlayerIndex;
            }
        }

        /// <summary>
        /// Runs when the keyboard closes. A cancelled entry (null) falls back to the gamertag.
        /// Every character the menu font cannot draw is removed, and the scan restarts after each
        /// removal until a full pass finds none. The score is then stored, and the high-score table
        /// opens in Continue mode.
        /// </summary>
        private void ShowKeyboardInputCallBack(IAsyncResult ar)
        {
            String PlayerName = Guide.EndShowKeyboardInput(ShowKeyboardInputIAsyncResult);
            if (PlayerName == null)
            {
                PlayerName = GetPlayerGamertag();
            }

            bool bCorrectName;
            do
            {
                bCorrectName = true;
                for (int i = 0; i < PlayerName.Length; i++)
                {
                    if (!Textures.MenuSpriteFont.Characters.Contains(PlayerName[i]))
                    {
                        PlayerName = PlayerName.Remove(i, 1);
                        if (PlayerName == null)
                        {
                            PlayerName = "";
                        }
                        bCorrectName = false;
                        break;
                    }
                }
            } while (!bCorrectName);

            // Called with true and the cleaned name, unlike the check in LoadGameOverMenu.
            Globals.CheckHighScore(true, Gameplay.Score, PlayerName);
            // The game is cleared before the table opens, so returning from it shows the title
            // screen without Continue.
            Gameplay.GameplayState = EGameplayState.NoGame;
            LoadHighScoresMenu(true);
        }

        #endregion Game Over Methods
    }
}
