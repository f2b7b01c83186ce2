// Stand-in for the Xbox LIVE Guide: sign-in and marketplace services.
// The game is never bought here: IsTrialMode stays true and ShowMarketplace leaves it so.
// Only a test's own call (IsTrialMode is set internally, visible to the tests) may mark it bought.
using System;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system Guide: trial state, sign-in and marketplace.
    /// </summary>
    public static class Guide
    {
        static Guide()
        {
            IsTrialMode = true;
        }

        /// <summary>
        /// True while the game has not been bought.
        /// </summary>
        public static bool IsTrialMode { get; internal set; }

        /// <summary>
        /// True while the Guide is shown over the game; the stand-in never shows it.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Signs one local gamer in, named after the user of this machine, on the first connected controller.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (GamePad.GetState(index).IsConnected)
                {
                    Gamer.SignedInGamers.gamers[(int)index] = new SignedInGamer(Environment.UserName, index);
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the marketplace offer; there is no store here, so nothing is bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
