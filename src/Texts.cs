using System;

namespace TorveFen
{
	/// <summary>
	/// All game UI texts in English are defined in this file.
	/// </summary>
	public static class Texts
	{
		#region All Resources

		/// <summary>
		/// These two fields are initialized at declaration, so they can be read before LoadEnglish
		/// runs, unlike the fields that follow.
		/// </summary>
		public static string Copyright = "©2010  Sample Studio";
		public static string GameName = "360 Lines";
		/// <summary>
		/// Version and every field after it up to CantBuyMessageBox_Text read as null until
		/// LoadEnglish has run. None is readonly, so other code can also overwrite them later.
		/// </summary>
		public static string Version;
		public static string MainMenu_ContinueGame;
		public static string MainMenu_NewGame;
		public static string MainMenu_UnlockFullGame;
		public static string MainMenu_Help;
		public static string MainMenu_Options;
		public static string MainMenu_HighScores;
		public static string MainMenu_Exit;
		public static string MainMenu_Credits;
		public static string OptionsMenu_SelectBackground;
		public static string OptionsMenu_SoundVolume;
		public static string OptionsMenu_MusicVolume;
		public static string OptionsMenu_Vibration;
		public static string OptionsMenu_ShowNext;
		public static string OptionsMenu_Pieces;
		public static string OptionsMenu_Enabled;
		public static string OptionsMenu_Disabled;
		public static string OptionsMenu_CursorAnimation;
		public static string OptionsMenu_Back;
		public static string OptionsMenu_Balls;
		public static string OptionsMenu_Shapes;
		public static string Scoreboard_Score;
		public static string CongratulationsMenu_TotalLines;
		public static string CongratulationsMenu_TotalBalls;
		public static string CongratulationsMenu_TotalShapes;
		public static string CongratulationsMenu_TotalMoves;
		public static string CongratulationsMenu_HighestCombo;
		public static string CongratulationsMenu_HighestScoringMove;
		public static string CongratulationsMenu_FinalScore;
		public static string CongratulationsMenu_UnitLines;
		public static string CongratulationsMenu_UnitBalls;
		public static string CongratulationsMenu_UnitShapes;
		public static string CongratulationsMenu_UnitMoves;
		public static string CongratulationsMenu_UnitPoints;
		public static string CongratulationsMenu_UnitX;
		public static string QuitGameQuestion;
		public static string NewHighScoreNotice;
		public static string EnterNameForHighScore;
		public static string ReturnToMainMenu;
		public static string Select;
		public static string DeviceMessageBox_Title;
		public static string DeviceMessageBox_Text;
		public static string DeviceRemovedMessageBox_Title;
		public static string DeviceRemovedMessageBox_Text;
		public static string OKMessageBox_Button;
		/// <summary>
		/// Help text is kept as separate lines rather than one paragraph; LoadEnglish sets how many
		/// lines there are.
		/// </summary>
		public static string[] HelpRulesLines;
		public static string Yes;
		public static string No;
		public static string Continue;
		public static string Play;
		public static string Back;
		public static string MainMenu;
		public static string NextPage;
		public static string PreviousPage;
		public static string Name;
		public static string Score;
		public static string CreditsMenu_TitleGeneral;
		public static string CreditsMenu_TitleMusic;
		public static string CreditsMenu_TitleGraphics;
		public static string CreditsMenu_CreditTALSATOR;
		public static string CreditsMenu_CreditGeneral1;
		public static string CreditsMenu_CreditMusic1;
		public static string CreditsMenu_CreditGraphics1;
		public static string CreditsMenu_CreditGraphics2;
		public static string CreditsMenu_CreditGraphics3;
		public static string CreditsMenu_CreditGraphics4;
		public static string TrialNotice1;
		public static string TrialNotice2;
		public static string BestTimesTrialNotice1;
		public static string UnlockFullGame;
		public static string CantBuyMessageBox_Title;
		public static string CantBuyMessageBox_Text;

		/// <summary>
		/// Calling this again reassigns the same strings and puts a new array in HelpRulesLines, so
		/// any reference held to the earlier array keeps the earlier lines.
		/// </summary>
		public static void LoadEnglish()
		{
			// Built with string.Format from the version numbers, giving "Version 1.0".
			Version = string.Format("Version {0}.{1}", Constants.GameVersionMajor, Constants.GameVersionMinor);

			MainMenu_ContinueGame = "Continue Game";
			MainMenu_NewGame = "New Game";
			// MainMenu_UnlockFullGame and UnlockFullGame are separate fields with the same text,
			// so changing the wording means changing both.
			MainMenu_UnlockFullGame = "Unlock Full Game";
			MainMenu_HighScores = "High Scores";
			MainMenu_Help = "Help";
			MainMenu_Options = "Options";
			MainMenu_Credits = "Credits";
			MainMenu_Exit = "Exit";

			OptionsMenu_SelectBackground = "Select Background";
			OptionsMenu_SoundVolume = "Sound Volume:";
			OptionsMenu_MusicVolume = "Music Volume:";
			OptionsMenu_CursorAnimation = "Cursor Animation:";
			OptionsMenu_Vibration = "Vibration:";
			OptionsMenu_Pieces = "Game Pieces:";
			OptionsMenu_ShowNext = "Show Next:";
			OptionsMenu_Back = "Back";
			OptionsMenu_Enabled ="Enabled";
			OptionsMenu_Disabled = "Disabled";
			// These name the two piece sets; CBall.Texture picks Textures.Balls or Textures.Shapes
			// based on Globals.Options.PiecesBalls.
			OptionsMenu_Balls = "Balls";
			OptionsMenu_Shapes = "Shapes";

			CongratulationsMenu_TotalLines = "Total Lines Formed:";
			CongratulationsMenu_TotalBalls = "Total Balls Removed:";
			CongratulationsMenu_TotalShapes = "Total Shapes Removed:";
			CongratulationsMenu_TotalMoves = "Total Moves Made:";
			CongratulationsMenu_HighestCombo = "Highest Combo:";
			CongratulationsMenu_HighestScoringMove = "Highest Scoring Move:";
			CongratulationsMenu_FinalScore = "Final Score:";
			// Each unit string begins with two spaces, and that spacing goes into any text it is
			// joined to.
			CongratulationsMenu_UnitLines = "  Lines";
			CongratulationsMenu_UnitBalls = "  Balls";
			CongratulationsMenu_UnitShapes = "  Shapes";
			CongratulationsMenu_UnitMoves = "  Moves";
			CongratulationsMenu_UnitPoints = "  Points";
			CongratulationsMenu_UnitX = "  x";

			QuitGameQuestion = "Are you sure you want to quit the current game?";
			NewHighScoreNotice = "You have a new high score!";
			EnterNameForHighScore = "Enter your name:";
			ReturnToMainMenu = "Return to Main Menu";
			Scoreboard_Score = "Score:";

			Yes = "Yes";
			No = "No";

			Continue = "Continue";
			Play = "Play";
			Select = "Select";
			Back = "Back";
			MainMenu = "Main Menu";
			NextPage = "Next Page";
			PreviousPage = "Previous Page";
			Name = "Name";
			Score = "Score";

			DeviceMessageBox_Title = "Device selection";
			DeviceMessageBox_Text = "Select a device for options and high scores to continue.";

			DeviceRemovedMessageBox_Title = "Device removed";
			DeviceRemovedMessageBox_Text = "Please, insert the device again. If only one device is connected and you continue, that device will be used and its options and high scores will be overwritten with the current ones.";

			CantBuyMessageBox_Title = "Marketplace";
			CantBuyMessageBox_Text = "Please, use a controller signed in with an account that can buy games in order to unlock the full game.";

			OKMessageBox_Button = "OK";

			TrialNotice1 = "The trial version is limited in the number of moves you can make.";
			TrialNotice2 = "Unlock the full game to remove this limitation.";

			UnlockFullGame = "Unlock Full Game";

			BestTimesTrialNotice1 = "Feature not available on the trial version.";

			// The array is sized to exactly the sixteen lines assigned below. Adding a line means
			// raising the size as well, or the new index throws IndexOutOfRangeException.
			HelpRulesLines = new string[16];
			// Sentences are split across lines by hand and most lines keep a trailing space, so
			// rewording one line may mean rebalancing its neighbours.
			HelpRulesLines[0] = "The goal of the game is to remove balls by ";
			HelpRulesLines[1] = "forming horizontal, vertical or diagonal ";
			HelpRulesLines[2] = "lines of five or more balls of the same color."; 
			HelpRulesLines[3] = "You can move a ball to a particular place ";
			HelpRulesLines[4] = "if there is a path of empty cells between the ";
			HelpRulesLines[5] = "current position of the ball and the desired ";
			HelpRulesLines[6] = "destination. ";
			HelpRulesLines[7] = "If you form a line, you gain one turn. If not, ";
			HelpRulesLines[8] = "three new balls are added.";
			HelpRulesLines[9] = "The score increases depending on the ";
			HelpRulesLines[10] = "number of balls removed per line.";
			HelpRulesLines[11] = "Build several lines in consecutive turns to ";
			HelpRulesLines[12] = "get combo bonus.";
			HelpRulesLines[13] = "The game ends when the board is full.";
			HelpRulesLines[14] = "Go to the options menu to play with shapes ";
			HelpRulesLines[15] = "instead of colored balls.";

			// This is assigned first because CreditGeneral1 and CreditGraphics1 read it. If it
			// came after them, CreditGeneral1 would copy null and CreditGraphics1 would start with
			// a bare comma, since concatenating null adds nothing.
			CreditsMenu_CreditTALSATOR = "Sample Studio";
			CreditsMenu_TitleGeneral = "Game Programming and Design:";
			CreditsMenu_CreditGeneral1 = CreditsMenu_CreditTALSATOR;
			CreditsMenu_TitleGraphics = "Graphics:";
			// The graphics credits are one list split over four lines, and each line except the
			// last ends in a comma.
			CreditsMenu_CreditGraphics1 = CreditsMenu_CreditTALSATOR + ", Artist Alpha, Artist Bravo,";
			CreditsMenu_CreditGraphics2 = "Artist Charlie, Artist Delta, Artist Echo, Artist Foxtrot,";
			CreditsMenu_CreditGraphics3 = "Artist Golf, Artist Hotel, Artist India, Artist Juliet,";
			CreditsMenu_CreditGraphics4 = "Artist Kilo, Artist Lima, Artist Mike, Artist November";
			CreditsMenu_TitleMusic = "Music:";
			CreditsMenu_CreditMusic1 = "Sample Composer (music.example)";
		}

		#endregion
	}
}
