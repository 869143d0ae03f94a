// Stands in for Particle3DSample.Projectile, the particle sample's projectile; Game1 only updates its list of them.
using Microsoft.Xna.Framework;

namespace Particle3DSample
{
    public class Projectile
    {
        const float Lifetime = 1.5f;
        float age;

        /// <summary>
        /// Ages the projectile; returns false once its lifetime is over, so the caller removes it.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            age += (float)gameTime.ElapsedGameTime.TotalSeconds;
            return age < Lifetime;
        }
    }
}
