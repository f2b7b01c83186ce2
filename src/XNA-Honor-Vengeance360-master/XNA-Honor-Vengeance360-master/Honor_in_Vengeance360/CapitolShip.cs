#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Honor_in_Vengeance
{
    /// <summary>
    /// A transport (or the capitol ship) that flies through the battle along -Z.
    /// </summary>
    public struct CapitolShip
    {
        #region Fields

        // Units a second for each unit of transportSpeed: a transport at 3500 spawned
        // 1,150,000 units behind the player comes past in about half a minute.
        public const float SpeedScale = 10.0f;

        public string name;
        public Vector3 position;
        public float transportSpeed;
        public bool isActive;

        #endregion

        #region Update

        /// <summary>
        /// Stops the ship where it was placed; Game1 sets its speed and activates it.
        /// </summary>
        public void Reset()
        {
            transportSpeed = 0;
            isActive = false;
        }

        /// <summary>
        /// Flies the ship forward at its speed.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            position += Vector3.Forward * transportSpeed * SpeedScale * elapsed;
        }

        #endregion
    }
}
