// Stand-in for an Xbox 360 controller: this machine has no gamepad and no /dev/input.
// It attaches an SDL virtual game controller inside the running game's process, so that
// Game1's own GamePad.GetState calls read the buttons, stick and trigger set here.
// Make it after the Game (MonoGame starts SDL in the Game's constructor). A change is seen at the
// game's next GamePad.GetState; plugging in or out at the next frame's event poll.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Honor_in_Vengeance
{
    /// <summary>
    /// A virtual Xbox 360 controller: buttons, left thumbstick and right trigger.
    /// </summary>
    public sealed class VirtualGamePad : IDisposable
    {
        #region SDL

        const string Sdl = "libSDL2-2.0.so.0";
        const int GameControllerType = 1;
        const int AxisCount = 6;
        const int ButtonCount = 15;
        const int LeftX = 0;
        const int LeftY = 1;
        const int LeftTrigger = 4;
        const int RightTrigger = 5;

        [DllImport(Sdl)]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(Sdl)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(Sdl)]
        static extern void SDL_JoystickClose(IntPtr joystick);

        [DllImport(Sdl)]
        static extern void SDL_JoystickUpdate();

        [DllImport(Sdl)]
        static extern int SDL_JoystickDetachVirtual(int deviceIndex);

        // SDL's game controller button numbers.
        static readonly Dictionary<Buttons, int> buttonNumbers = new Dictionary<Buttons, int>
        {
            { Buttons.A, 0 }, { Buttons.B, 1 }, { Buttons.X, 2 }, { Buttons.Y, 3 },
            { Buttons.Back, 4 }, { Buttons.BigButton, 5 }, { Buttons.Start, 6 },
            { Buttons.LeftStick, 7 }, { Buttons.RightStick, 8 },
            { Buttons.LeftShoulder, 9 }, { Buttons.RightShoulder, 10 },
            { Buttons.DPadUp, 11 }, { Buttons.DPadDown, 12 }, { Buttons.DPadLeft, 13 }, { Buttons.DPadRight, 14 },
        };

        #endregion

        int deviceIndex = -1;
        IntPtr joystick;

        /// <summary>
        /// Plugs the controller in. The game sees it connected a frame or two later.
        /// </summary>
        public VirtualGamePad()
        {
            Attach();
        }

        public bool IsAttached
        {
            get { return joystick != IntPtr.Zero; }
        }

        public void Attach()
        {
            if (IsAttached)
            {
                return;
            }
            deviceIndex = SDL_JoystickAttachVirtual(GameControllerType, AxisCount, ButtonCount, 0);
            if (deviceIndex < 0)
            {
                throw new InvalidOperationException("SDL could not attach a virtual game controller.");
            }
            joystick = SDL_JoystickOpen(deviceIndex);
            // Triggers span the whole axis: its lowest value is a released trigger.
            SDL_JoystickSetVirtualAxis(joystick, LeftTrigger, short.MinValue);
            SDL_JoystickSetVirtualAxis(joystick, RightTrigger, short.MinValue);
        }

        /// <summary>
        /// Pulls the controller out: the game sees it disconnected.
        /// </summary>
        public void Detach()
        {
            if (!IsAttached)
            {
                return;
            }
            SDL_JoystickClose(joystick);
            SDL_JoystickDetachVirtual(deviceIndex);
            joystick = IntPtr.Zero;
        }

        public void Press(Buttons button)
        {
            SDL_JoystickSetVirtualButton(joystick, buttonNumbers[button], 1);
            SDL_JoystickUpdate();
        }

        public void Release(Buttons button)
        {
            SDL_JoystickSetVirtualButton(joystick, buttonNumbers[button], 0);
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Moves the left thumbstick (each axis -1..1, up is +Y).
        /// </summary>
        public void SetLeftStick(Vector2 position)
        {
            // Only the left stick and right trigger move in this stub. A real Xbox 360 controller
            // also has a right stick and a left trigger, which this stub never sets.
            SDL_JoystickSetVirtualAxis(joystick, LeftX, ToAxis(position.X));
            SDL_JoystickSetVirtualAxis(joystick, LeftY, ToAxis(-position.Y));
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Pulls the right trigger (0..1).
        /// </summary>
        public void SetRightTrigger(float amount)
        {
            float value = MathHelper.Clamp(amount, 0, 1) * 65535 - 32768;
            SDL_JoystickSetVirtualAxis(joystick, RightTrigger, (short)Math.Round(value));
            SDL_JoystickUpdate();
        }

        static short ToAxis(float value)
        {
            return (short)Math.Round(MathHelper.Clamp(value, -1, 1) * 32767);
        }

        public void Dispose()
        {
            Detach();
        }
    }
}
