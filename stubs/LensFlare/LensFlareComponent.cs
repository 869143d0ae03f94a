// Stands in for LensFlare.LensFlareComponent, the lens flare sample's component.
// Keeps the light direction and matrices the game sets; draws nothing.
using Microsoft.Xna.Framework;
using NashRevenge;

namespace LensFlare
{
    public class LensFlareComponent : DrawableGameComponent
    {
        public Vector3 LightDirection;
        public Matrix View;
        public Matrix Projection;

        public LensFlareComponent(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Game1 calls this itself; there is no content to load.
        /// </summary>
        public new void LoadContent()
        {
        }

        public void UpdateStuff(ref Camera cam)
        {
        }

        public void Draw(GameTime gameTime, ref Camera cam)
        {
        }
    }
}
