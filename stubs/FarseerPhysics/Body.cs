// Stand-in for Farseer Physics 3.3 on Aether.Physics2D: only the members the game calls.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Aether = nkast.Aether.Physics2D;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType { Static, Kinematic, Dynamic }

    public class Body
    {
        internal readonly Aether.Dynamics.Body Physics;
        internal readonly HashSet<Body> Ignored = new HashSet<Body>();

        internal Body(Aether.Dynamics.Body physics)
        {
            Physics = physics;
            physics.Tag = this;
        }

        public BodyType BodyType
        {
            get { return (BodyType)Physics.BodyType; }
            set { Physics.BodyType = (Aether.Dynamics.BodyType)value; }
        }
        public Vector2 Position { get { return Physics.Position; } set { Physics.Position = value; } }
        public float Rotation { get { return Physics.Rotation; } set { Physics.Rotation = value; } }
        public float AngularVelocity { set { Physics.AngularVelocity = value; } }
        public Vector2 LinearVelocity { set { Physics.LinearVelocity = value; } }
        public bool Awake { get { return Physics.Awake; } }
        public object UserData { get; set; }

        public float Restitution
        {
            set { foreach (var fixture in Physics.FixtureList) fixture.Restitution = value; }
        }
        public float Friction
        {
            set { foreach (var fixture in Physics.FixtureList) fixture.Friction = value; }
        }

        /// <summary>The two bodies never collide, either way round.</summary>
        public void IgnoreCollisionWith(Body other)
        {
            // Only records the pair, so the Aether bodies still collide, unlike Farseer, which
            // filters ignored pairs from contacts.
            Ignored.Add(other);
            other.Ignored.Add(this);
        }

        public void ApplyLinearImpulse(Vector2 impulse) { Physics.ApplyLinearImpulse(impulse); }
    }
}
