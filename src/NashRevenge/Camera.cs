using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NashRevenge
{
    /// <summary>
    /// A camera placed by myPosition and turned by myRotation, which turns the default view
    /// direction (0, 0, -1). The owner sets the viewport and projections; Update rebuilds
    /// myTarget, myView and Frustum from the pose.
    /// </summary>
    public class Camera
    {
        public Vector3 myPosition;
        public Vector3 myTarget;
        public Quaternion myRotation = Quaternion.Identity;
        public Matrix myView = Matrix.Identity;
        public Matrix myProjection = Matrix.Identity;
        public Matrix SkyProjection = Matrix.Identity;
        public Matrix GrassProjection = Matrix.Identity;
        public Viewport myViewport;
        /// <summary>View times projection of the last Update, used to cull what is off screen.</summary>
        public BoundingFrustum Frustum = new BoundingFrustum(Matrix.Identity);

        /// <summary>
        /// Puts the camera at the origin looking down -Z. It is called before the viewport is
        /// known, so the projections are left for the caller to set.
        /// </summary>
        public void Initialize()
        {
            myPosition = Vector3.Zero;
            myRotation = Quaternion.Identity;
            Update();
        }

        public void Update()
        {
            myTarget = myPosition + Vector3.Transform(Vector3.Forward, myRotation);
            myView = Matrix.CreateLookAt(myPosition, myTarget, Vector3.Transform(Vector3.Up, myRotation));
            Frustum = new BoundingFrustum(myView * myProjection);
        }

        /// <summary>Moves the camera by an offset given in its own axes (-Z is ahead).</summary>
        public void Translate(Vector3 offset)
        {
            myPosition += Vector3.Transform(offset, myRotation);
        }

        /// <summary>Turns the camera by angle radians about a world axis.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            myRotation = Quaternion.Normalize(Quaternion.CreateFromAxisAngle(axis, angle) * myRotation);
        }
    }
}
