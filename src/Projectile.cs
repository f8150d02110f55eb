using Microsoft.Xna.Framework;

namespace Particles3DSample
{
    /// <summary>
    /// A projectile in the game's list. Update ages it and answers whether it still lives.
    /// </summary>
    class Projectile
    {
        const float lifespan = 1.5f;

        float age;

        public bool Update(GameTime gameTime)
        {
            age += (float)gameTime.ElapsedGameTime.TotalSeconds;
            return age < lifespan;
        }
    }
}
