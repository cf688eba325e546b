// Stand-in for Farseer Physics 3.3 on Aether.Physics2D: only the members the game calls.
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Factories
{
    /// <summary>Makes a static body with one fixture at the origin.</summary>
    public static class BodyFactory
    {
        public static Body CreateRectangle(World world, float width, float height, float density)
        {
            return new Body(world.Physics.CreateRectangle(width, height, density, Vector2.Zero));
        }

        public static Body CreateCircle(World world, float radius, float density)
        {
            return new Body(world.Physics.CreateCircle(radius, density, Vector2.Zero));
        }
    }
}
