#region Using Statements
using System;
#endregion

namespace Honor_in_Vengeance
{
    /// <summary>
    /// Starts the game.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
