// Stand-in for the Xbox 360 controller: an SDL2 virtual game controller, attached through the SDL2
// library that MonoGame loads, so MonoGame's GamePad reports it as player one. Its buttons follow
// the keys held on the game window, or the buttons a test holds. It has no motors.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Stubs
{
    public static class VirtualController
    {
        const string SdlLibrary = "libSDL2-2.0.so.0";
        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

        [DllImport(SdlLibrary)]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(SdlLibrary)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(SdlLibrary)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        /// <summary>
        /// SDL's "Virtual Joystick" mapping: button numbers in the order b0 to b14, each with the
        /// key that holds it.
        /// </summary>
        static readonly Buttons[] ButtonOrder =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };
        static readonly Keys[] ButtonKeys =
        {
            Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Escape, Keys.None, Keys.Enter,
            Keys.None, Keys.None, Keys.Q, Keys.E,
            Keys.Up, Keys.Down, Keys.Left, Keys.Right
        };

        static IntPtr Joystick = IntPtr.Zero;

        /// <summary>
        /// The buttons a test holds down, besides the keys.
        /// </summary>
        public static readonly HashSet<Buttons> Held = new HashSet<Buttons>();

        public static void Attach()
        {
            if (Joystick != IntPtr.Zero) return;
            int index = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, ButtonOrder.Length, 0);
            Joystick = SDL_JoystickOpen(index);
        }

        /// <summary>
        /// Sets the buttons from the keys and Held; SDL reports them with the next frame's events.
        /// </summary>
        public static void Update()
        {
            KeyboardState keyboard = Keyboard.GetState();
            for (int i = 0; i < ButtonOrder.Length; i++)
            {
                bool down = Held.Contains(ButtonOrder[i]) || (ButtonKeys[i] != Keys.None && keyboard.IsKeyDown(ButtonKeys[i]));
                SDL_JoystickSetVirtualButton(Joystick, i, (byte)(down ? 1 : 0));
            }
        }
    }
}
