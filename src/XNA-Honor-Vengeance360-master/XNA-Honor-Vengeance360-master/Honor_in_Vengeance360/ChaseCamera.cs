#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace ChaseCameraSample
{
    /// <summary>
    /// A camera that follows a chased object (the ship) from behind on a damped spring.
    /// </summary>
    public class ChaseCamera
    {
        #region Fields

        // Spring constants: damping is 2 * sqrt(stiffness * mass), so the camera settles without swinging.
        const float Stiffness = 1800.0f;
        const float Damping = 600.0f;
        const float Mass = 50.0f;
        const float FieldOfView = MathHelper.PiOver4;

        Vector3 position;
        Vector3 velocity;
        Vector3 desiredPosition;
        Vector3 lookAt;

        #endregion

        #region Properties

        /// <summary>
        /// Position of the chased object.
        /// </summary>
        public Vector3 ChasePosition { get; set; }

        /// <summary>
        /// Direction the chased object is facing.
        /// </summary>
        public Vector3 ChaseDirection { get; set; } = Vector3.Forward;

        /// <summary>
        /// Up of the chased object.
        /// </summary>
        public Vector3 Up { get; set; } = Vector3.Up;

        /// <summary>
        /// Where the camera wants to sit, in the chased object's frame.
        /// </summary>
        public Vector3 DesiredPositionOffset { get; set; }

        /// <summary>
        /// Where the camera looks, in the chased object's frame.
        /// </summary>
        public Vector3 LookAtOffset { get; set; }

        public float AspectRatio { get; set; } = 16.0f / 9.0f;
        public float NearPlaneDistance { get; set; } = 1.0f;
        public float FarPlaneDistance { get; set; } = 10000.0f;

        public Matrix View { get; private set; }
        public Matrix Projection { get; private set; }

        #endregion

        #region Update

        /// <summary>
        /// Works out the camera's desired position and look-at point from the chased object.
        /// </summary>
        void UpdateTargets()
        {
            Matrix frame = Matrix.CreateWorld(Vector3.Zero, ChaseDirection, Up);
            desiredPosition = ChasePosition + Vector3.TransformNormal(DesiredPositionOffset, frame);
            lookAt = ChasePosition + Vector3.TransformNormal(LookAtOffset, frame);
        }

        void UpdateMatrices()
        {
            View = Matrix.CreateLookAt(position, lookAt, Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, NearPlaneDistance, FarPlaneDistance);
        }

        /// <summary>
        /// Puts the camera at its desired position at once, at rest.
        /// </summary>
        public void Reset()
        {
            UpdateTargets();
            velocity = Vector3.Zero;
            position = desiredPosition;
            UpdateMatrices();
        }

        /// <summary>
        /// Pulls the camera toward its desired position on the spring.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            UpdateTargets();

            Vector3 stretch = position - desiredPosition;
            Vector3 force = -Stiffness * stretch - Damping * velocity;
            velocity += force / Mass * elapsed;
            position += velocity * elapsed;

            UpdateMatrices();
        }

        #endregion
    }
}
