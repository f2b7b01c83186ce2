#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace ChaseCameraSample
{
    /// <summary>
    /// The player's fighter: steered by the left thumbstick, pushed by the right trigger.
    /// </summary>
    public class Ship
    {
        #region Fields

        // Turn rate at full stick, in radians a second.
        const float RotationRate = 1.5f;
        // Push at full trigger, in units a second squared; with the drag the top speed is about 13,000 units a second.
        const float ThrustForce = 24000.0f;
        const float Mass = 1.0f;
        // Share of the velocity kept each update.
        const float DragFactor = 0.97f;
        // Sideways drift behind the main menu, in units a second.
        const float DriftSpeed = 1000.0f;

        Vector3 right;

        public int health;

        #endregion

        #region Properties

        public Vector3 Position { get; private set; }
        public Vector3 Direction { get; private set; }
        public Vector3 Up { get; private set; }
        public Vector3 Velocity { get; private set; }

        /// <summary>
        /// The ship's world transform, for drawing and for placing things on the ship.
        /// </summary>
        public Matrix World { get; private set; }

        #endregion

        #region Initialization

        public Ship()
        {
            Reset();
        }

        /// <summary>
        /// Puts the ship at the origin, facing forward, at rest.
        /// </summary>
        public void Reset()
        {
            Position = Vector3.Zero;
            Direction = Vector3.Forward;
            Up = Vector3.Up;
            right = Vector3.Right;
            Velocity = Vector3.Zero;
            World = Matrix.CreateWorld(Position, Direction, Up);
        }

        #endregion

        #region Update

        /// <summary>
        /// Steers and pushes the ship from the controller.
        /// </summary>
        public void Update(GameTime gameTime, PlayerIndex playerIndex)
        {
            GamePadState gamePadState = GamePad.GetState(playerIndex);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Stick right turns right, stick forward drops the nose.
            Vector2 stick = gamePadState.ThumbSticks.Left;
            Matrix rotation = Matrix.CreateFromAxisAngle(right, -stick.Y * RotationRate * elapsed) *
                Matrix.CreateFromAxisAngle(Up, -stick.X * RotationRate * elapsed);

            Direction = Vector3.Normalize(Vector3.TransformNormal(Direction, rotation));
            Up = Vector3.Normalize(Vector3.TransformNormal(Up, rotation));
            right = Vector3.Normalize(Vector3.Cross(Direction, Up));
            Up = Vector3.Cross(right, Direction);

            Vector3 force = Direction * gamePadState.Triggers.Right * ThrustForce;
            Velocity += force / Mass * elapsed;
            Velocity *= DragFactor;
            Position += Velocity * elapsed;

            World = Matrix.CreateWorld(Position, Direction, Up);
        }

        /// <summary>
        /// Drifts the ship to its right (behind the main menu).
        /// </summary>
        public void MoveRight(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Position += right * DriftSpeed * elapsed;
            World = Matrix.CreateWorld(Position, Direction, Up);
        }

        #endregion
    }
}
