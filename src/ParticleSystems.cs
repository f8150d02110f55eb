/*
 * Seven effects, each defined only by the base-class settings its constructor assigns before
 * LoadContent reads them. Texture names are content asset names. A system's pool holds at most
 * MaxParticles particles, each living for its Duration. Adding particles faster than MaxParticles
 * divided by the Duration in seconds makes AddParticle replace the oldest before they have faded.
 * A system that assigns no BlendState keeps the base default of non-premultiplied blending and
 * fades by alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles3DSample
{
    /// <summary>
    /// Short, bright and fast-expanding flashes where something blows up.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            TextureName = "explosion";
            // 100 particles over 1 s: above 100 added per second, the oldest are replaced early.
            MaxParticles = 100;
            Duration = TimeSpan.FromSeconds(1);
            MinStartSize = 10;
            MaxStartSize = 20;
            // End sizes above the start sizes make each flash grow about tenfold as it fades.
            MinEndSize = 100;
            MaxEndSize = 200;
            MinColor = Color.Orange;
            MaxColor = Color.LightYellow;
            // Additive blending makes overlapping particles brighter.
            BlendState = BlendState.Additive;
        }
    }

    /// <summary>
    /// Grey smoke left behind by an explosion, rising and spreading slowly.
    /// </summary>
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            TextureName = "smoke";
            MaxParticles = 200;
            // 200 particles over 4 s: above 50 per second, the oldest are cut short.
            Duration = TimeSpan.FromSeconds(4);
            MinStartSize = 10;
            MaxStartSize = 20;
            MinEndSize = 70;
            MaxEndSize = 140;
            MinColor = Color.DimGray;
            MaxColor = Color.Gray;
            // Over its 4 s life a particle drifts 80 units higher than its own velocity alone
            // would carry it.
            Rise = new Vector3(0, 20, 0);
        }
    }

    /// <summary>
    /// A short, thin trail behind a projectile.
    /// </summary>
    public class ProjectileTrailParticleSystem : ParticleSystem
    {
        public ProjectileTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            TextureName = "smoke";
            // 200 particles over 1 s: above 200 per second, the oldest are cut short.
            MaxParticles = 200;
            Duration = TimeSpan.FromSeconds(1);
            MinStartSize = 3;
            MaxStartSize = 6;
            MinEndSize = 8;
            MaxEndSize = 16;
            MinColor = Color.Gray;
            MaxColor = Color.LightGray;
        }
    }

    /// <summary>
    /// Long-lived grey smoke that rises from explosions, storms and fires.
    /// </summary>
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            TextureName = "smoke";
            // 600 particles over 6 s allow 100 per second.
            MaxParticles = 600;
            Duration = TimeSpan.FromSeconds(6);
            MinStartSize = 5;
            MaxStartSize = 10;
            MinEndSize = 50;
            MaxEndSize = 100;
            MinColor = Color.DimGray;
            MaxColor = Color.DarkGray;
            // 30 units per second over 6 s adds a rise of 180 units.
            Rise = new Vector3(0, 30, 0);
        }
    }

    /// <summary>
    /// Bright flames that rise and shrink.
    /// </summary>
    public class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            TextureName = "fire";
            MaxParticles = 300;
            Duration = TimeSpan.FromSeconds(2);
            MinStartSize = 10;
            MaxStartSize = 20;
            // End sizes below the start sizes make the flames shrink as they fade.
            MinEndSize = 5;
            MaxEndSize = 10;
            MinColor = Color.OrangeRed;
            MaxColor = Color.Yellow;
            BlendState = BlendState.Additive;
            // 40 units per second over 2 s adds a rise of 80 units.
            Rise = new Vector3(0, 40, 0);
        }
    }

    /// <summary>
    /// Small, short puffs behind the player's shots.
    /// </summary>
    public class ShootSmokeParticleSystem : ParticleSystem
    {
        public ShootSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            TextureName = "smoke";
            MaxParticles = 300;
            // 300 particles over 0.5 s allow 600 per second.
            Duration = TimeSpan.FromSeconds(0.5);
            MinStartSize = 4;
            MaxStartSize = 8;
            MinEndSize = 8;
            MaxEndSize = 16;
            MinColor = Color.LightGray;
            MaxColor = Color.White;
        }
    }

    /// <summary>
    /// Small, short flashes of light: muzzle flashes and the thrusters' glow.
    /// </summary>
    public class FlashLightParticleSystem : ParticleSystem
    {
        public FlashLightParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            TextureName = "fire";
            MaxParticles = 400;
            // 400 particles over 0.25 s allow 1600 per second.
            Duration = TimeSpan.FromSeconds(0.25);
            MinStartSize = 10;
            MaxStartSize = 20;
            MinEndSize = 4;
            MaxEndSize = 8;
            MinColor = Color.LightYellow;
            MaxColor = Color.White;
            BlendState = BlendState.Additive;
        }
    }
}
