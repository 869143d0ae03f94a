/*
 * Checks that the camera's Frustum follows its position and orientation. A point 20 units ahead
 * starts inside and a point 20 units behind starts outside; a half turn about Up swaps them, and
 * moving along the turned camera's forward then leaves the behind point outside again.
 */
using Microsoft.Xna.Framework;
using NashRevenge;
using Xunit;

namespace NashRevenge.Tests
{
    public class CameraTests
    {
        [Fact]
        public void FrustumFollowsTheCameraAsItMovesAndTurns()
        {
            var cam = new Camera();
            cam.Initialize();
            // A 60-degree field of view, a 1.6 aspect and depth from 1 to 150 put both test
            // points, 20 units from the origin, well inside the far plane, so only direction
            // decides containment.
            cam.myProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(60), 16f / 10f, 1, 150);
            var ahead = new Vector3(0, 0, -20);
            var behind = new Vector3(0, 0, 20);
            cam.Update();
            Assert.Equal(ContainmentType.Contains, cam.Frustum.Contains(ahead));
            Assert.Equal(ContainmentType.Disjoint, cam.Frustum.Contains(behind));

            // Frustum is read only after an Update, so each Rotate and Translate is followed by
            // one before the asserts.
            cam.Rotate(Vector3.Up, MathHelper.Pi);
            cam.Update();
            Assert.Equal(ContainmentType.Disjoint, cam.Frustum.Contains(ahead));
            Assert.Equal(ContainmentType.Contains, cam.Frustum.Contains(behind));

            // Forward in the turned camera's own axes is +Z in the world: 40 units puts the
            // point at z = 20 behind it.
            cam.Translate(new Vector3(0, 0, -40));
            cam.Update();
            Assert.Equal(ContainmentType.Disjoint, cam.Frustum.Contains(behind));
        }
    }
}
