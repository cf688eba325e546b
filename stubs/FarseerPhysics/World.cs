// Stand-in for Farseer Physics 3.3 on Aether.Physics2D: only the members the game calls.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Contacts;
using Aether = nkast.Aether.Physics2D;

namespace FarseerPhysics.Dynamics
{
    public delegate void PostSolveDelegate(Contact contact, ContactConstraint impulse);

    public class ContactManager
    {
        public PostSolveDelegate PostSolve;
    }

    public class World
    {
        internal readonly Aether.Dynamics.World Physics;
        public readonly ContactManager ContactManager = new ContactManager();
        readonly List<ContactConstraint> reports = new List<ContactConstraint>();

        public World(Vector2 gravity)
        {
            Physics = new Aether.Dynamics.World(gravity);
            Physics.ContactManager.ContactFilter = (a, b) => !((Body)a.Body.Tag).Ignored.Contains((Body)b.Body.Tag);
            // Aether reuses its contacts and constraints, so the values are copied now and
            // reported once its step is over and the world is no longer locked.
            Physics.ContactManager.PostSolve = (contact, constraint) =>
            {
                var report = new ContactConstraint
                {
                    BodyA = (Body)contact.FixtureA.Body.Tag,
                    BodyB = (Body)contact.FixtureB.Body.Tag,
                };
                report.Manifold.PointCount = constraint.pointCount;
                for (int i = 0; i < constraint.pointCount; i++)
                    report.Manifold.Points[i].NormalImpulse = constraint.points[i].normalImpulse;
                reports.Add(report);
            };
        }

        /// <summary>Removes the body once; a body already out of the world is left alone.</summary>
        public void RemoveBody(Body body)
        {
            if (body.Physics.World == Physics)
                Physics.Remove(body.Physics);
        }

        public void Step(float dt)
        {
            var iterations = new Aether.Dynamics.SolverIterations
            {
                VelocityIterations = Aether.Settings.VelocityIterations,
                PositionIterations = Settings.PositionIterations,
                TOIVelocityIterations = Aether.Settings.TOIVelocityIterations,
                TOIPositionIterations = Aether.Settings.TOIPositionIterations,
                AutoClearForces = true,
            };
            Physics.Step(dt, ref iterations);
            foreach (var report in reports)
                ContactManager.PostSolve?.Invoke(new Contact(), report);
            reports.Clear();
        }
    }
}
