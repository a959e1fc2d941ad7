using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static TorveFen.Tests.GameRunner;

namespace TorveFen.Tests
{
    /// <summary>
    /// One test a job of JOBS.md, played through the controller stand-in.
    /// </summary>
    [Collection("Game")]
    public class JobTests
    {
        /// <summary>
        /// Read on the game's thread. Press has already waited two frames after the release, so
        /// this is the menu the press led to.
        /// </summary>
        static ECurrentMenu CurrentMenu()
        {
            return On(() => Globals.Menu.CurrentMenu);
        }

        /// <summary>
        /// Guide writes from the game's thread, so the writer is wrapped as synchronized.
        /// Console.Out is not restored, so later output also goes to the last capture.
        /// </summary>
        static StringWriter CaptureOutput()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            return output;
        }

        [Fact]
        public void Start_ChoosesTheDeviceReadsSavesPlaysMusicAndShowsTheMainMenu()
        {
            // The first On has already started the game, which chose the device and opened the
            // "360 Lines" container, so SaveFolder exists by now.
            MainMenu();

            Assert.True(Directory.Exists(SaveFolder));
            // Unlock Full Game is listed because Guide.IsTrialMode starts true.
            Assert.Equal(new[] { Texts.MainMenu_NewGame, Texts.MainMenu_UnlockFullGame, Texts.MainMenu_HighScores, Texts.MainMenu_Options, Texts.MainMenu_Help, Texts.MainMenu_Credits, Texts.MainMenu_Exit }, MenuTexts());
            On(() =>
            {
                // MediaPlayer is read on the game's thread, where the game drives it.
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Same(Songs.Playlist[Songs.CurrentSongIndex], MediaPlayer.Queue.ActiveSong);
            });

            // With no saves, the defaults; the background is loaded from the option's file name.
            File.Delete(Path.Combine(SaveFolder, "Options.dat"));
            File.Delete(Path.Combine(SaveFolder, "HighScores.dat"));
            // With both files gone, the loads fall back to their defaults. The in-memory options
            // stay at these defaults for the tests that follow.
            On(() =>
            {
                Globals.LoadOptions();
                Globals.LoadHighScores();
                Assert.True(Globals.Options.ShowHelpBeforeGame);
                Assert.Equal(30, Globals.Options.MusicVolumeBars);
                // Same, not Equal: it must be the very texture instance held in
                // Textures.Backgrounds.
                Assert.Same(Textures.Backgrounds[2, 3].Texture, Globals.Options.BackgroundTexture);
                Assert.Empty(Globals.HighScores);
            });
        }

        [Fact]
        public void NewGame_ShowsTheHelpOnceThenDealsTheBoardAndGrowsThreeBalls()
        {
            MainMenu();
            // Forced on, whatever an earlier test saved, so the help step is shown.
            On(() => Globals.Options.ShowHelpBeforeGame = true);

            // The test expects the freshly loaded main menu to have New Game selected.
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.HelpRules, CurrentMenu());
            // The flag is cleared and written to Options.dat as soon as the help opens, so the
            // help shows only once.
            Assert.Contains("<ShowHelpBeforeGame>false</ShowHelpBeforeGame>", File.ReadAllText(Path.Combine(SaveFolder, "Options.dat")));

            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.None, CurrentMenu());
            // Dealing has ended once balls grow.
            Until(() => Gameplay.GameplayState == EGameplayState.BallsGrowing);
            On(() =>
            {
                // The dealing counter stands at 180 by the time growing begins.
                Assert.Equal(180, Gameplay.DealingSquaresCurrentFrame);
                Assert.Equal(3, Gameplay.BoardBalls.Cast<CBall>().Count(ball => ball != null && ball.State == EBallState.Growing));
                Assert.Equal(3, Gameplay.NextBalls.Count);
            });
            // Growing ends with the same three balls in the Normal state.
            Until(() => Gameplay.GameplayState == EGameplayState.Playing);
            Assert.Equal(3, On(() => Gameplay.BoardBalls.Cast<CBall>().Count(ball => ball != null && ball.State == EBallState.Normal)));
        }

        [Fact]
        public void MoveBall_CursorWrapsPathShowsAndTheBallLandsThenThreeAreDealt()
        {
            NewGame();
            // Replaces the dealt board with a single colour-3 ball at (8, 4).
            Board((8, 4, 3));
            On(() =>
            {
                Gameplay.CursorSquare = new Point(4, 4);
                // Vibration is switched on so the rumble of the invalid action shows in
                // Vibration's private FramesRemaining.
                Globals.Options.VibrationEnabled = true;
            });

            // Nothing selected: the invalid action, with a rumble.
            Press(Buttons.A);
            Assert.True(On(() => (int)Field(typeof(Vibration), "FramesRemaining") > 0));

            // Four steps take the cursor from x = 4 to x = 8, onto the ball.
            for (int i = 0; i < 4; i++) Press(Buttons.DPadRight);
            Press(Buttons.A);
            Assert.Equal(new Point(8, 4), On(() => Gameplay.SelectedSquare.Value));

            // One more Right from x = 8 wraps the cursor to x = 0.
            Press(Buttons.DPadRight);
            Assert.Equal(new Point(0, 4), On(() => Gameplay.CursorSquare));
            // The cursor wraps, but the path crosses the board instead, so it holds the middle
            // square (4, 4) as well as the target.
            Assert.True(On(() => Gameplay.PathContainsXY(0, 4) && Gameplay.PathContainsXY(4, 4)));

            Press(Buttons.A);
            // Waiting for Playing covers the move and the three new balls that follow it.
            Until(() => Gameplay.GameplayState == EGameplayState.Playing);
            On(() =>
            {
                Assert.Equal(3, Gameplay.BoardBalls[0, 4].Color);
                Assert.Equal(1, Gameplay.Stats_TotalMoves);
            });
            // One moved ball plus three dealt makes 4, since no line formed.
            Assert.Equal(4, BallCount());
        }

        [Fact]
        public void LinesAndScore_FiveInARowShrinkAwayScoreAndKeepTheTurn()
        {
            NewGame();
            // Four colour-1 balls fill (0..3, 0); the fifth waits at (4, 2).
            Board((0, 0, 1), (1, 0, 1), (2, 0, 1), (3, 0, 1), (4, 2, 1));
            On(() =>
            {
                // Zeroed so the score from this line can be checked exactly.
                Gameplay.Score = 0;
                Gameplay.CursorSquare = new Point(4, 2);
            });

            Press(Buttons.A);
            // Two Ups take the cursor from (4, 2) to (4, 0), which completes row 0 from x = 0 to
            // 4.
            Press(Buttons.DPadUp);
            Press(Buttons.DPadUp);
            Press(Buttons.A);
            Until(() => Gameplay.GameplayState == EGameplayState.BallsShrinking);
            On(() =>
            {
                // The test expects a five-ball line scored from zero to give 10, a multiplier of 2
                // and one floating text.
                Assert.Equal(10, Gameplay.Score);
                Assert.Equal(2, Gameplay.Multiplier);
                Assert.Single(Gameplay.MovingTexts);
            });

            Until(() => Gameplay.GameplayState == EGameplayState.Playing);
            // An empty board shows that no balls were dealt after the line, so the turn stays with
            // the player.
            Assert.Equal(0, BallCount());
        }

        [Fact]
        public void GameOver_ANewHighScoreIsEnteredByNameSavedAndShown()
        {
            NewGame();
            On(() =>
            {
                // Cleared so that 120 makes a new top score.
                Globals.HighScores.Clear();
                Gameplay.Score = 120;
                // No two neighbours share a colour, so no line forms; three squares stay free.
                for (int y = 0; y < 9; y++)
                    for (int x = 0; x < 9; x++)
                        Gameplay.BoardBalls[x, y] = (y == 0 && x < 3) ? null : new CBall((x + 3 * y) % 7, EBallState.Normal);
                // The colours (x + 3y) % 7 differ by 1 across, 3 down and 2 or 4 diagonally, never
                // by a multiple of 7. For example (1, 1) is 4, (2, 1) is 5 and (1, 2) is 0. With
                // the queue emptied, PutNextBalls is expected to fill the three free squares and
                // end the game.
                Gameplay.NextBalls.Clear();
                Gameplay.PutNextBalls();
            });
            Until(() => Globals.Menu.CurrentMenu == ECurrentMenu.GameOver);
            // A private field, read by reflection.
            Assert.True(On(() => (bool)Field(Globals.Menu, "GameOverMenuNewHighScore")));

            Console.SetIn(new StringReader("Tes\u00e9ter\n"));
            Press(Buttons.A);
            // Guide.Update hands the line back a frame after it is read, so this waits rather than
            // asserting at once.
            Until(() => Globals.Menu.CurrentMenu == ECurrentMenu.HighScores);
            On(() =>
            {
                Assert.Equal("Tester", Globals.HighScores[0].Name);
                Assert.Equal(120, Globals.HighScores[0].Score);
                Assert.Equal(EGameplayState.NoGame, Gameplay.GameplayState);
            });
            // The score has been saved as XML.
            Assert.Contains("<Name>Tester</Name>", File.ReadAllText(Path.Combine(SaveFolder, "HighScores.dat")));

            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.Main, CurrentMenu());
        }

        [Fact]
        public void Pause_StartOpensTheMainMenuAndContinueStartOrBResume()
        {
            NewGame();

            // With a game running, Start opens the main menu with Continue Game selected.
            Press(Buttons.Start);
            Assert.Equal(ECurrentMenu.Main, CurrentMenu());
            Assert.Equal(Texts.MainMenu_ContinueGame, SelectedText());
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.None, CurrentMenu());

            Press(Buttons.Start);
            // A second Start closes the menu again.
            Press(Buttons.Start);
            Assert.Equal(ECurrentMenu.None, CurrentMenu());

            Press(Buttons.Start);
            // B also closes it, and the game keeps playing.
            Press(Buttons.B);
            Assert.Equal(ECurrentMenu.None, CurrentMenu());
            Assert.Equal(EGameplayState.Playing, On(() => Gameplay.GameplayState));
        }

        [Fact]
        public void Confirmations_NoReturnsToTheMenuYesStartsAnew()
        {
            NewGame();
            // A nonzero count lets the last check show that the new game reset it.
            On(() => Gameplay.Stats_TotalMoves = 5);
            Press(Buttons.Start);

            Select(Texts.MainMenu_Exit);
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.ExitConfirmation, CurrentMenu());
            Press(Buttons.B);
            Assert.Equal(ECurrentMenu.Main, CurrentMenu());

            // Select only ever presses down, at most ten times. Getting back to New Game therefore
            // depends on the menu wrapping or resetting its selection after B.
            Select(Texts.MainMenu_NewGame);
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.NewGameConfirmation, CurrentMenu());
            Press(Buttons.B);
            Assert.Equal(ECurrentMenu.Main, CurrentMenu());

            Select(Texts.MainMenu_NewGame);
            Press(Buttons.A);
            // The second A answers yes.
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.None, CurrentMenu());
            On(() =>
            {
                // Checked right after the press, the new game is still dealing its squares.
                Assert.Equal(EGameplayState.DealingSquares, Gameplay.GameplayState);
                Assert.Equal(0, Gameplay.Stats_TotalMoves);
            });
        }

        [Fact]
        public void HighScores_TheTrialShowsTheNoticeTheFullVersionTheTable()
        {
            MainMenu();
            Select(Texts.MainMenu_HighScores);
            Press(Buttons.A);
            // In trial, the notice stands in for the table.
            Assert.Equal(ECurrentMenu.DemoAdForHighScores, CurrentMenu());
            Press(Buttons.B);
            Assert.Equal(ECurrentMenu.Main, CurrentMenu());

            try
            {
                // Guide.IsTrialMode is a static seen by every later test, so the finally puts it
                // back even when an assert fails.
                On(() => Guide.IsTrialMode = false);
                // Reloaded so the menu is rebuilt without the unlock entry.
                MainMenu();
                Assert.DoesNotContain(Texts.MainMenu_UnlockFullGame, MenuTexts());
                Select(Texts.MainMenu_HighScores);
                Press(Buttons.A);
                Assert.Equal(ECurrentMenu.HighScores, CurrentMenu());
                Press(Buttons.A);
                // A leaves the table open; only B goes back.
                Assert.Equal(ECurrentMenu.HighScores, CurrentMenu());
                Press(Buttons.B);
                Assert.Equal(ECurrentMenu.Main, CurrentMenu());
            }
            finally
            {
                On(() => Guide.IsTrialMode = true);
            }
        }

        [Fact]
        public void Options_ChangesApplyAtOnceAndBackSavesThemForTheNextStart()
        {
            MainMenu();
            On(() =>
            {
                // Fresh options start from the constructor's values. The background texture is set
                // by hand to the default one the start test found.
                Globals.Options = new COptions();
                Globals.Options.BackgroundTexture = Textures.Backgrounds[2, 3].Texture;
            });
            Select(Texts.MainMenu_Options);
            Press(Buttons.A);
            Assert.Equal(Texts.OptionsMenu_SoundVolume, SelectedText());

            // One step at the press, the next after 25 frames, then one every 5.
            Hold(31, Buttons.DPadLeft);
            On(() =>
            {
                // That is three steps within the 31 held frames: at the press, 25 frames later,
                // and 5 frames after that.
                Assert.Equal(27, Globals.Options.SoundVolumeBars);
                Assert.Equal(Globals.Options.SoundVolumeFactor, SoundEffect.MasterVolume);
            });
            Press(Buttons.DPadDown);
            Press(Buttons.DPadRight);
            Press(Buttons.DPadLeft);
            // From 30 the test expects Right to change nothing and Left to reach 29.
            Assert.Equal(29, On(() => Globals.Options.MusicVolumeBars));
            // Compared to three decimal places, since the volume passes through float arithmetic.
            Assert.Equal(On(() => Globals.Options.MusicVolumeFactor), On(() => MediaPlayer.Volume), 3);

            Press(Buttons.DPadDown);
            // The next four options are switched with Right, Left, A and A in turn; the reload at
            // the end expects all four off.
            Press(Buttons.DPadRight);
            Press(Buttons.DPadDown);
            Press(Buttons.DPadLeft);
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Press(Buttons.DPadDown);
            Press(Buttons.A);

            Press(Buttons.DPadDown);
            Assert.Equal(Texts.OptionsMenu_SelectBackground, SelectedText());
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.Background, CurrentMenu());
            // From the current background at [2, 3], Up gives [2, 2] and Right gives [3, 2], the
            // texture the reload expects.
            Press(Buttons.DPadUp);
            Press(Buttons.DPadRight);
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.Options, CurrentMenu());
            // The choice is stored by file name, not by texture.
            Assert.Equal("Background14", On(() => Globals.Options.BackgroundFileName));

            Press(Buttons.DPadDown);
            // Back returns to the main menu and saves the options.
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.Main, CurrentMenu());

            On(() =>
            {
                // Cleared so every check reads what Back saved, not the object left in memory.
                Globals.Options = null;
                Globals.LoadOptions();
                Assert.Equal(27, Globals.Options.SoundVolumeBars);
                Assert.Equal(29, Globals.Options.MusicVolumeBars);
                Assert.False(Globals.Options.CursorAnimationEnabled);
                Assert.False(Globals.Options.VibrationEnabled);
                Assert.False(Globals.Options.ShowNext);
                Assert.False(Globals.Options.PiecesBalls);
                Assert.Same(Textures.Backgrounds[3, 2].Texture, Globals.Options.BackgroundTexture);
            });
        }

        [Fact]
        public void Help_ShowsTheRulesAndBGoesBack()
        {
            MainMenu();
            Select(Texts.MainMenu_Help);
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.HelpRules, CurrentMenu());
            Press(Buttons.A);
            // A does not leave the rules; only B does.
            Assert.Equal(ECurrentMenu.HelpRules, CurrentMenu());
            Press(Buttons.B);
            Assert.Equal(ECurrentMenu.Main, CurrentMenu());
        }

        [Fact]
        public void Credits_ShowsTheCreditsAndBGoesBack()
        {
            MainMenu();
            Select(Texts.MainMenu_Credits);
            Press(Buttons.A);
            Assert.Equal(ECurrentMenu.Credits, CurrentMenu());
            Press(Buttons.B);
            Assert.Equal(ECurrentMenu.Main, CurrentMenu());
        }

        [Fact]
        public void Trial_UnlockCannotBuyAndThe41stMoveShowsTheNotice()
        {
            MainMenu();
            Select(Texts.MainMenu_UnlockFullGame);
            // Captured before the press, because Guide writes the message box text to Console.
            // With nobody signed in, nothing can be bought.
            StringWriter output = CaptureOutput();
            Press(Buttons.A);
            Assert.Contains(Texts.CantBuyMessageBox_Text, output.ToString());
            Assert.True(On(() => Globals.IsTrial));

            NewGame();
            // Each pass rebuilds a one-ball board and moves it one square right, so no line forms.
            // The move made from a count of 40 brings the total to 41.
            for (int moves = 39; moves <= 40; moves++)
            {
                Board((0, 0, 2));
                On(() => Gameplay.CursorSquare = new Point(0, 0));
                On(() => Gameplay.Stats_TotalMoves = moves);
                Press(Buttons.A);
                Press(Buttons.DPadRight);
                Press(Buttons.A);
                // Either the next turn or a menu, since the 41st move opens the notice in place of
                // play.
                Until(() => Gameplay.GameplayState == EGameplayState.Playing || Globals.Menu.CurrentMenu != ECurrentMenu.None);
            }
            Assert.Equal(41, On(() => Gameplay.Stats_TotalMoves));
            Assert.Equal(ECurrentMenu.DemoAdForMovementLimit, CurrentMenu());

            Press(Buttons.A);
            // A does not dismiss the notice; B returns to the main menu and ends the game.
            Assert.Equal(ECurrentMenu.DemoAdForMovementLimit, CurrentMenu());
            Press(Buttons.B);
            Assert.Equal(ECurrentMenu.Main, CurrentMenu());
            Assert.Equal(EGameplayState.NoGame, On(() => Gameplay.GameplayState));
        }

        [Fact]
        public void Music_EachSongEndingStartsTheNext()
        {
            MainMenu();
            // The starting song is taken as the first entry.
            List<int> played = new List<int> { On(() => Songs.Playlist.IndexOf(MediaPlayer.Queue.ActiveSong)) };
            Until(() =>
            {
                int song = Songs.Playlist.IndexOf(MediaPlayer.Queue.ActiveSong);
                // The condition runs on the game's thread each frame and records each change of
                // song until four songs have played.
                if (song != played.Last()) played.Add(song);
                return played.Count == 4;
            });
            // (previous + 1) % 3 wraps the third song back to the first, so 2 is followed by 0.
            for (int i = 1; i < played.Count; i++) Assert.Equal((played[i - 1] + 1) % 3, played[i]);
        }

        [Fact]
        public void StorageRemoved_TellsSoChoosesTheDeviceAgainAndSavesThere()
        {
            MainMenu();
            StringWriter output = CaptureOutput();
            // Removing the folder makes StorageDevice.IsConnected false.
            Directory.Delete(Path.Combine(DataFolder, "SavedGames"), true);

            // Choosing the device again goes through StorageDevice.Select, which creates the
            // folder anew.
            Until(() => Directory.Exists(Path.Combine(DataFolder, "SavedGames")));
            Assert.Contains(Texts.DeviceRemovedMessageBox_Title, output.ToString());

            On(() => Globals.SaveOptions());
            // The save lands in the recreated container.
            Assert.True(File.Exists(Path.Combine(SaveFolder, "Options.dat")));
        }
    }

    /// <summary>
    /// ExitLast orders this collection after "Game", since it ends the game thread.
    /// </summary>
    [Collection("Exit")]
    public class ExitTest
    {
        [Fact]
        public void Exit_WithNoGameTheProgramEndsOnceTheClickHasFinished()
        {
            MainMenu();
            Select(Texts.MainMenu_Exit);
            bool clickFinished = false;
            // The handler records whether the menu's last click sound had stopped by the time the
            // game exits.
            On(() => RunningGame.Exiting += (sender, e) => clickFinished = CGameMenu.LastPlayingSound.State == SoundState.Stopped);

            // A is held and never released, because the game is expected to end. Join then waits
            // up to 20 seconds for Run to return.
            On(() => Stubs.VirtualController.Held.Add(Buttons.A));
            Assert.True(GameThread.Join(TimeSpan.FromSeconds(20)));
            Assert.True(clickFinished);
        }
    }
}
