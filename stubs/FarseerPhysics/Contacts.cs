// Stand-in for Farseer Physics 3.3 on Aether.Physics2D: only the members the game calls.
namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
    }

    /// <summary>A solved contact: its two bodies and the normal impulses at its points.</summary>
    public class ContactConstraint
    {
        public Body BodyA;
        public Body BodyB;
        public Collision.Manifold Manifold = new Collision.Manifold();
    }
}

namespace FarseerPhysics.Collision
{
    public class Manifold
    {
        public int PointCount;
        public ManifoldPoint[] Points = new ManifoldPoint[2];
    }

    public struct ManifoldPoint
    {
        public float NormalImpulse;
    }
}
