/*
 * Merges the four gamepads into one set of pressed directions and buttons each frame, and keeps
 * the previous frame's set so callers can tell a new press from a held one. Update reads the pads
 * through GetPressedState, which also tracks the pad used last and can be limited to one locked
 * pad. The Intermittent properties turn a held direction into a repeat that fires on the press and
 * then each time the shared WaitToRepeatCounter reaches zero. UpdateWaitToRepeatCounter reloads
 * that counter after the frame's reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TorveFen
{
	class Input
	{
		/// <summary>
		/// Holds the current and previous frame's merged state; Update shifts one into the other,
		/// so comparing the two finds new presses.
		/// </summary>
		public static SInputState PressedState, PreviousPressedState;
		/// <summary>
		/// GetPressedState scans pads One to Four and sets this for each pad with input, so when
		/// several pads press in one frame the highest index wins.
		/// </summary>
		public static PlayerIndex LastUsedPlayerIndex = PlayerIndex.One;
		/// <summary>
		/// Refreshed only when the scan reaches the pad that is last used at that moment; pads
		/// skipped by a lock are not read.
		/// </summary>
		public static bool LastUsedPlayerIndexIsConnected = true;

		/// <summary>
		/// Frames left before a held direction repeats; at zero, a held direction reads as true in
		/// the Intermittent getters.
		/// </summary>
		public static int WaitToRepeatCounter = 0;

		/// <summary>
		/// True on a new press, or on each repeat tick while held; UpdateWaitToRepeatCounter
		/// reloads the counter.
		/// </summary>
		public static bool IntermittentLeft
		{
			get
			{
				// With a pause of N frames, the press frame returns true and the counter is set to
				// N; after N more Update calls it reaches zero, so this returns true again and the
				// counter is reloaded, firing once every N frames while held.
				if ((PressedState.Left && !PreviousPressedState.Left) ||
				(PressedState.Left && WaitToRepeatCounter == 0))
					return true;
				else
					return false;
			}
		}

		public static bool IntermittentRight
		{
			get
			{
				if ((PressedState.Right && !PreviousPressedState.Right) ||
				(PressedState.Right && WaitToRepeatCounter == 0))
					return true;
				else
					return false;
			}
		}

		public static bool IntermittentUp
		{
			get
			{
				if ((PressedState.Up && !PreviousPressedState.Up) ||
				(PressedState.Up && WaitToRepeatCounter == 0))
					return true;
				else
					return false;
			}
		}

		public static bool IntermittentDown
		{
			get
			{
				if ((PressedState.Down && !PreviousPressedState.Down) ||
				(PressedState.Down && WaitToRepeatCounter == 0))
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// The menu variants are aliases of the plain directions, so menus and play share one
		/// repeat counter.
		/// </summary>
		public static bool IntermittentMenuLeft
		{
			get
			{
				return IntermittentLeft;
			}
		}

		public static bool IntermittentMenuRight
		{
			get
			{
				return IntermittentRight;
			}
		}

		public static bool IntermittentMenuUp
		{
			get { return IntermittentUp; }
		}

		public static bool IntermittentMenuDown
		{
			get { return IntermittentDown; }
		}

		/// <summary>
		/// When set, GetPressedState reads only this pad; null merges all four.
		/// </summary>
		public static PlayerIndex? LockedPlayerIndex = null;

		/// <summary>
		/// Call once per frame before any reads. UpdateWaitToRepeatCounter must follow the reads, or
		/// the counter reset hides the repeat tick.
		/// </summary>
		public static void Update()
		{
			// Shifting before reading keeps PreviousPressedState exactly one frame behind
			// PressedState.
			PreviousPressedState = PressedState;
			PressedState = GetPressedState();

			// The counter stops at zero instead of going negative, so the zero test stays true
			// until the counter is reloaded.
			if (WaitToRepeatCounter > 0)
				WaitToRepeatCounter--;
		}

		public static void UpdateWaitToRepeatCounter()
		{
			// While a direction is held and the pause has run out, reload the counter so the next
			// repeat waits a full pause; with nothing held it stays at zero.
			if (WaitToRepeatCounter == 0)
				if (PressedState.Left ||
					PressedState.Right ||
					PressedState.Up ||
					PressedState.Down)
					WaitToRepeatCounter = Constants.WaitToRepeatKeyShortPause;

			// A fresh press of any direction restarts the pause even mid-countdown, so the first
			// repeat after a press always waits a full pause.
			if ((PressedState.Left && !PreviousPressedState.Left) ||
				(PressedState.Right && !PreviousPressedState.Right) ||
				(PressedState.Up && !PreviousPressedState.Up) ||
				(PressedState.Down && !PreviousPressedState.Down))
				WaitToRepeatCounter = Constants.WaitToRepeatKeyShortPause;
		}

		/// <summary>
		/// Makes every menu direction and face button look held in the previous frame, so buttons
		/// down now fail the new-press checks until released and pressed again. The next Update
		/// overwrites this. The shoulder buttons are left unchanged.
		/// </summary>
		public static void SetAllPreviousMenuPressed()
		{
			PreviousPressedState.Up = true;
			PreviousPressedState.Down = true;
			PreviousPressedState.Left = true;
			PreviousPressedState.Right = true;
			PreviousPressedState.ButtonA = true;
			PreviousPressedState.ButtonB = true;
			PreviousPressedState.ButtonX = true;
			PreviousPressedState.ButtonY = true;
			PreviousPressedState.ButtonStart = true;
			PreviousPressedState.ButtonBack = true;
		}

		/// <summary>
		/// After locking, GetPressedState ignores every pad but the last used one.
		/// </summary>
		public static void LockPlayerIndexToLast()
		{
			LockedPlayerIndex = LastUsedPlayerIndex;
		}

		public static void UnLockPlayerIndex()
		{
			LockedPlayerIndex = null;
		}

		/// <summary>
		/// Builds a fresh state by OR-ing every allowed pad, so a press on any of them counts.
		/// </summary>
		public static SInputState GetPressedState()
		{
			SInputState inputState = new SInputState();

			for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four;
				playerIndex++)
			{
				if (LockedPlayerIndex != null && LockedPlayerIndex != playerIndex) continue;

				GamePadState gamePadState = GamePad.GetState(playerIndex);

				if (playerIndex == LastUsedPlayerIndex)
					LastUsedPlayerIndexIsConnected = gamePadState.IsConnected;

				// The stick counts only beyond half deflection: an X of 0.6 reads as Right, and
				// 0.4 reads as nothing. A D-pad press counts at once.
				if (gamePadState.ThumbSticks.Left.X > 0.5f ||
				  gamePadState.DPad.Right == ButtonState.Pressed)
				{
					inputState.Right = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.ThumbSticks.Left.X < -0.5f ||
				  gamePadState.DPad.Left == ButtonState.Pressed)
				{
					inputState.Left = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.ThumbSticks.Left.Y > 0.5f ||
				  gamePadState.DPad.Up == ButtonState.Pressed)
				{
					inputState.Up = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.ThumbSticks.Left.Y < -0.5f ||
				  gamePadState.DPad.Down == ButtonState.Pressed)
				{
					inputState.Down = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.Buttons.A == ButtonState.Pressed)
				{
					inputState.ButtonA = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.Buttons.B == ButtonState.Pressed)
				{
					inputState.ButtonB = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.Buttons.X == ButtonState.Pressed)
				{
					inputState.ButtonX = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.Buttons.Y == ButtonState.Pressed)
				{
					inputState.ButtonY = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
				{
					inputState.ButtonLB = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.Buttons.RightShoulder == ButtonState.Pressed)
				{
					inputState.ButtonRB = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.Buttons.Start == ButtonState.Pressed)
				{
					inputState.ButtonStart = true;
					LastUsedPlayerIndex = playerIndex;
				}

				if (gamePadState.Buttons.Back == ButtonState.Pressed)
				{
					inputState.ButtonBack = true;
					LastUsedPlayerIndex = playerIndex;
				}
			}

			// Opposite directions held together cancel to neither, even when they come from
			// different pads.
			if (inputState.Left && inputState.Right)
			{
				inputState.Left = inputState.Right = false;
			}

			if (inputState.Up && inputState.Down)
			{
				inputState.Up = inputState.Down = false;
			}

			return inputState;
		}
	}

	/// <summary>
	/// Holds one frame's merged buttons; the Menu properties are read-only aliases of the raw
	/// fields.
	/// </summary>
	public struct SInputState
	{
		public bool Up;
		public bool Down;
		public bool Left;
		public bool Right;

		public bool ButtonStart;
		public bool ButtonBack;
		public bool ButtonA;
		public bool ButtonB;
		public bool ButtonX;
		public bool ButtonY;

		public bool ButtonLB;
		public bool ButtonRB;

		public bool MenuUp { get { return Up; } }

		public bool MenuDown { get { return Down; } }

		public bool MenuLeft { get { return Left; } }

		public bool MenuRight { get { return Right; } }

		public bool MenuA { get { return ButtonA; } }

		public bool MenuB { get { return ButtonB; } }

		public bool MenuX { get { return ButtonX; } }

		public bool MenuY { get { return ButtonY; } }

		public bool MenuStart { get { return ButtonStart; } }

		public bool MenuBack { get { return ButtonBack; } }

		/// <summary>
		/// Either confirm button counts.
		/// </summary>
		public bool MenuAOrStart
		{
			get
			{
				if (MenuA || MenuStart)
					return true;
				else
					return false;
			}
		}

		public bool MenuBOrBack
		{
			get
			{
				if (MenuB || MenuBack)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Covers the directions and the A, B, X, Y, Start and Back buttons, but not the shoulder
		/// buttons.
		/// </summary>
		public bool AnyMenuPressed
		{
			get
			{
				if (MenuUp ||
					MenuDown ||
					MenuLeft ||
					MenuRight ||
					MenuA ||
					MenuB ||
					MenuX ||
					MenuY ||
					MenuStart ||
					MenuBack)
					return true;
				else
					return false;
			}
		}

		public bool SelectBall
		{
			get
			{
				return ButtonA;
			}
		}
	}
}
