/*
 * Runs one timed rumble on the last used gamepad, and a per-frame Update stops it after the
 * requested number of frames. New rumbles start only while the vibration option is enabled.
 */
using Microsoft.Xna.Framework.Input;

namespace TorveFen
{
    static class Vibration
    {
        /// <summary>
        /// -1 means idle. Update stops the motors on the frame it reads 0, so a length of 15
        /// rumbles through 15 Updates and stops on the 16th.
        /// </summary>
        static int FramesRemaining = -1;
        static Microsoft.Xna.Framework.PlayerIndex UsedPlayerIndex;

		public static void CreateVibration(float LowFrequencyMotor, float HighFrequencyMotor,
			int FramesLength)
		{
			if (Globals.Options.VibrationEnabled)
			{
				// A rumble still running on another pad is stopped there, since Update only stops
				// the pad remembered last.
				if (FramesRemaining >= 0 && UsedPlayerIndex != Input.LastUsedPlayerIndex)
					GamePad.SetVibration(UsedPlayerIndex, 0, 0);
				FramesRemaining = FramesLength;
				UsedPlayerIndex = Input.LastUsedPlayerIndex;
				GamePad.SetVibration(UsedPlayerIndex, LowFrequencyMotor,
                    HighFrequencyMotor);
			}
		}

		public static void Update()
		{
			if (FramesRemaining == 0)
				GamePad.SetVibration(UsedPlayerIndex, 0, 0);
			if (FramesRemaining >= 0)
				FramesRemaining--;
		}

		public static void CreateKillVibration()
		{
			CreateVibration(1, .5f, 60);
		}

		public static void CreateDamageVibration()
		{
			CreateVibration(1, 0f, 15);
		}
    }
}
