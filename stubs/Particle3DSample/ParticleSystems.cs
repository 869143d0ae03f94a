// Stands in for the Particle3DSample particle systems Game1 creates; each is a plain ParticleSystem.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Particle3DSample
{
    public class InnerWakePlumeParticleSystem : ParticleSystem { public InnerWakePlumeParticleSystem(Game game, ContentManager content) : base(game, content) { } }
    /// <summary>
    /// The Particle3DSample's ExplosionParticleSystem overrides InitializeSettings with its own
    /// texture and settings; this stub adds nothing to ParticleSystem.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem { public ExplosionParticleSystem(Game game, ContentManager content) : base(game, content) { } }
    public class HitSmokeParticleSystem : ParticleSystem { public HitSmokeParticleSystem(Game game, ContentManager content) : base(game, content) { } }
    public class SplashParticleSystem : ParticleSystem { public SplashParticleSystem(Game game, ContentManager content) : base(game, content) { } }
    public class GunShotParticleSystem : ParticleSystem { public GunShotParticleSystem(Game game, ContentManager content) : base(game, content) { } }
    public class ProjectileTrailParticleSystem : ParticleSystem { public ProjectileTrailParticleSystem(Game game, ContentManager content) : base(game, content) { } }
    public class SmokePlumeParticleSystem : ParticleSystem { public SmokePlumeParticleSystem(Game game, ContentManager content) : base(game, content) { } }
    public class MissileSmokePlumeParticleSystem : ParticleSystem { public MissileSmokePlumeParticleSystem(Game game, ContentManager content) : base(game, content) { } }
    public class BoostParticleSystem : ParticleSystem { public BoostParticleSystem(Game game, ContentManager content) : base(game, content) { } }
    public class FireParticleSystem : ParticleSystem { public FireParticleSystem(Game game, ContentManager content) : base(game, content) { } }
}
