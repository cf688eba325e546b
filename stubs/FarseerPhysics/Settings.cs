// Stand-in for Farseer Physics 3.3 on Aether.Physics2D: only the members the game calls.
namespace FarseerPhysics
{
    public static class Settings
    {
        /// <summary>Position iterations of every World.Step.</summary>
        public static int PositionIterations = nkast.Aether.Physics2D.Settings.PositionIterations;
    }
}
