// Stands in for Particle3DSample.ParticleSystem, the 3D particle sample's renderer component.
// Particles are kept until their lifetime is over; nothing is drawn.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Particle3DSample
{
    public class ParticleSystem : DrawableGameComponent
    {
        struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public float Age;
        }

        const float Lifetime = 2;
        readonly List<Particle> particles = new List<Particle>();
        Matrix view, projection;

        public ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
        }

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            particles.Add(new Particle { Position = position, Velocity = velocity });
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Moves each particle by its velocity and drops those older than the lifetime.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.Age += elapsed;
                if (p.Age >= Lifetime)
                {
                    particles.RemoveAt(i);
                    continue;
                }
                p.Position += p.Velocity * elapsed;
                particles[i] = p;
            }
        }
    }
}
