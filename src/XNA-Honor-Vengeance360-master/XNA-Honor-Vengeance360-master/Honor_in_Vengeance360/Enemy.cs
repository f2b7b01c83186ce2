#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Honor_in_Vengeance
{
    /// <summary>
    /// An enemy fighter. Game1 keeps them in an array and drives their timers; the enemy turns and flies.
    /// </summary>
    public struct Enemy
    {
        #region Fields

        // Speed at thrust 1, in units a second.
        public const float Speed = 8000.0f;

        public Vector3 position;
        public Vector3 direction;

        // The three headings an enemy flies on: toward the player, and to either side.
        public Vector3 forward;
        public Vector3 right;
        public Vector3 left;

        public string currentDirection;
        public string directionToChange;
        public string lastDirection;

        public float thrust;

        public int speedTimer;
        public int directionTimer;
        public int health;
        public int canon;
        public int changeDirection;
        public int accelerateEscape;
        public int rotationToRightTimer;
        public int rotationToLeftTimer;
        public int rotationToFrontTimer;

        public bool isActive;
        public bool resetDirectionTimer;

        #endregion

        #region Initialization

        /// <summary>
        /// Sets up the headings and clears any turn or escape in progress.
        /// </summary>
        public void Reset()
        {
            // Enemies spawn ahead of the player, who faces -Z: forward brings them back along +Z.
            forward = Vector3.Backward;
            right = Vector3.Cross(forward, Vector3.Up);
            left = -right;
            direction = forward;

            currentDirection = "forward";
            directionToChange = "forward";
            lastDirection = "";

            changeDirection = 0;
            accelerateEscape = 0;
            rotationToRightTimer = 0;
            rotationToLeftTimer = 0;
            rotationToFrontTimer = 0;
            resetDirectionTimer = false;
        }

        #endregion

        #region Update

        /// <summary>
        /// Turns toward the heading being changed to, then flies along the direction.
        /// </summary>
        public void Update(GameTime gameTime, float thrust)
        {
            if (changeDirection == 1)
            {
                Vector3 target = Heading(directionToChange);
                int framesLeft = RotationTimer(directionToChange);

                if (framesLeft <= 0)
                {
                    direction = target;
                    lastDirection = currentDirection;
                    currentDirection = directionToChange;
                    changeDirection = 0;
                    resetDirectionTimer = true;
                }
                else
                {
                    // Turn by an even share of what is left, so the turn ends with the timer.
                    float angleLeft = (float)Math.Atan2(Vector3.Dot(Vector3.Up, Vector3.Cross(direction, target)),
                        Vector3.Dot(direction, target));
                    direction = Vector3.Normalize(Vector3.TransformNormal(direction,
                        Matrix.CreateFromAxisAngle(Vector3.Up, angleLeft / framesLeft)));
                }
            }

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            position += direction * thrust * Speed * elapsed;
        }

        Vector3 Heading(string name)
        {
            if (name == "right")
            {
                return right;
            }
            if (name == "left")
            {
                return left;
            }
            return forward;
        }

        int RotationTimer(string name)
        {
            if (name == "right")
            {
                return rotationToRightTimer;
            }
            if (name == "left")
            {
                return rotationToLeftTimer;
            }
            return rotationToFrontTimer;
        }

        #endregion
    }
}
