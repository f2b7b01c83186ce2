// Stand-in for an Xbox 360 controller: the way to play the game on a machine without one.
// It starts the real Game1 with a VirtualGamePad plugged in and, when standard input is
// redirected, plays its lines as timed controller input, counted in game frames:
//   wait 600 | press Start | release A | stick 0 1 | trigger 1 | detach | attach
// Escape and the keys Game1 reads still come from the keyboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Honor_in_Vengeance
{
    /// <summary>
    /// Starts Game1 with the virtual controller and plays the input script.
    /// </summary>
    static class Launcher
    {
        static void Main(string[] args)
        {
            string[] script = Console.IsInputRedirected ? Console.In.ReadToEnd().Split('\n') : new string[0];
            using (Game1 game = new Game1())
            using (VirtualGamePad pad = new VirtualGamePad())
            {
                game.Components.Add(new InputScript(game, pad, script));
                game.Run();
            }
        }
    }

    /// <summary>
    /// Applies the script's lines to the virtual controller, one frame at a time.
    /// </summary>
    class InputScript : GameComponent
    {
        readonly VirtualGamePad pad;
        readonly Queue<string> lines;
        int framesToWait;

        public InputScript(Game game, VirtualGamePad pad, IEnumerable<string> script)
            : base(game)
        {
            this.pad = pad;
            lines = new Queue<string>(script);
        }

        public override void Update(GameTime gameTime)
        {
            while (framesToWait == 0 && lines.Count > 0)
            {
                string[] words = lines.Dequeue().Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                switch (words[0])
                {
                    case "wait": framesToWait = int.Parse(words[1]); break;
                    case "press": pad.Press(Enum.Parse<Buttons>(words[1])); break;
                    case "release": pad.Release(Enum.Parse<Buttons>(words[1])); break;
                    case "stick": pad.SetLeftStick(new Vector2(Number(words[1]), Number(words[2]))); break;
                    case "trigger": pad.SetRightTrigger(Number(words[1])); break;
                    case "detach": pad.Detach(); break;
                    case "attach": pad.Attach(); break;
                    default: throw new FormatException("Unknown input line: " + string.Join(" ", words));
                }
            }
            if (framesToWait > 0)
            {
                framesToWait--;
            }
        }

        static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
