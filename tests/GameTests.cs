/*
 * Drives one shared game through its private fields and methods by reflection, stepping it one
 * frame at a time, and sends real mouse input with xdotool so the aim and launch run through the
 * game's own input path. Tests run in declaration order and build on each other's state: the pig
 * thrown in one test is still in flight in the next, and a target or brick removed earlier stays
 * removed. Positions cross between pixels and physics units by dividing or multiplying by 50.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using AngryPig.Data;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace AngryPig.Tests
{
    /// <summary>
    /// One game for the whole run (MonoGame cannot load sounds in a second game of the same
    /// process), started as Program starts it and stepped one frame at a time.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly AngryPigGame Game = new AngryPigGame();

        /// <summary>
        /// MonoGame's RunOneFrame initializes the game and loads its content on the first call, so
        /// the level exists before any test reads it.
        /// </summary>
        public GameFixture() { Game.RunOneFrame(); }

        public void Dispose() { Game.Dispose(); }
    }

    /// <summary>Runs the tests in the order they are written, since they share one game.</summary>
    public class DeclarationOrder : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            // Method definition tokens grow in the order the methods are declared in the class, so
            // sorting by them gives source order.
            return testCases.OrderBy(c => c.TestMethod.Method.ToRuntimeMethod().MetadataToken);
        }
    }

    [TestCaseOrderer("AngryPig.Tests.DeclarationOrder", "AngryPig.Tests")]
    public class GameTests : IClassFixture<GameFixture>
    {
        static readonly Vector2 Pivot = new Vector2(70f, 385f);
        readonly AngryPigGame game;

        public GameTests(GameFixture fixture) { game = fixture.Game; }

        [DllImport("libSDL2-2.0.so.0")]
        static extern void SDL_PumpEvents();

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field fails here with a
        /// NullReferenceException rather than an assertion.
        /// </summary>
        T Field<T>(string name)
        {
            return (T)typeof(AngryPigGame).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }

        object Call(object target, string name, params object[] args)
        {
            // Exceptions thrown inside the invoked method come back wrapped in
            // TargetInvocationException, which the audio test unwraps.
            var method = target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            return method.Invoke(target, args);
        }

        static bool InWorld(Body body)
        {
            // Reads the stub's internal Aether body; its World becomes null once the body is
            // removed.
            var physics = (nkast.Aether.Physics2D.Dynamics.Body)typeof(Body).GetField("Physics", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(body);
            return physics.World != null;
        }

        void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Pumps SDL's event queue so mouse events sent by xdotool reach the input state
                // before the frame reads it.
                SDL_PumpEvents();
                game.RunOneFrame();
            }
        }

        static void Mouse(string arguments)
        {
            // Waits for xdotool to exit so the event has been sent before any frame runs.
            Process.Start("xdotool", arguments).WaitForExit();
        }

        /// <summary>Sends the pig from where it is with the given impulse, as a launch does.</summary>
        Body Throw(Vector2 fromPixels, Vector2 impulse)
        {
            var pig = Field<Body>("pig");
            // Making the body static zeroes its velocities, so every throw starts from rest
            // whatever the pig was doing before.
            pig.BodyType = BodyType.Static;
            pig.Position = fromPixels / 50f;
            pig.BodyType = BodyType.Dynamic;
            pig.ApplyLinearImpulse(impulse);
            return pig;
        }

        [Fact]
        public void StartBuildsLevelOneWithThePigWaitingAtThePivot()
        {
            var bricks = Field<List<Body>>("bricks");
            var birds = Field<List<Body>>("birds");
            Assert.Equal(3, bricks.Count);
            Assert.Equal(2, birds.Count);
            Assert.All(bricks.Concat(birds), body => Assert.True(InWorld(body)));
            Assert.All(bricks, brick => Assert.IsType<OrientedBox>(brick.UserData));
            var pig = Field<Body>("pig");
            Assert.Equal(BodyType.Static, pig.BodyType);
            Assert.Equal(Pivot / 50f, pig.Position);
        }

        [Fact]
        public void AimKeepsThePigTenToSixtyPixelsFromThePivot()
        {
            // Offset (3,4) is 5 px long and is pushed out to 10 px, giving (6,8); (-300,400) is
            // 500 px and is cut to 60 px, giving (-36,48); a zero offset has no direction and
            // comes back unchanged.
            Assert.Equal(Pivot + new Vector2(6, 8), (Vector2)Call(game, "ClampPosition", Pivot + new Vector2(3, 4)));
            Assert.Equal(Pivot + new Vector2(-36, 48), (Vector2)Call(game, "ClampPosition", Pivot + new Vector2(-300, 400)));
            Assert.Equal(Pivot, (Vector2)Call(game, "ClampPosition", Pivot));
        }

        [Fact]
        public void LaunchSendsThePigTowardAndPastThePivot()
        {
            var window = game.Window.ClientBounds;
            var pig = Field<Body>("pig");
            // Presses at client pixel (100,390) and then drags 80 px left to (20,390), which lies
            // about 50.2 px from the pivot and so inside the 10 to 60 px range, where the pig
            // follows the mouse unclamped.
            Mouse($"mousemove {window.X + 100} {window.Y + 390} mousedown 1");
            Frames(2);
            Mouse("mousemove_relative -- -80 0");
            Frames(2);
            Assert.Equal(BodyType.Static, pig.BodyType);
            Assert.True(Vector2.Distance(new Vector2(20, 390), pig.Position * 50f) < 0.01f);

            // Having been pulled to the left of the pivot, the released pig must move right, past
            // the pivot's x, within ten frames.
            Mouse("mouseup 1");
            Frames(10);
            Assert.Equal(BodyType.Dynamic, pig.BodyType);
            Assert.True(pig.Position.X * 50f > Pivot.X);
        }

        [Fact]
        public void ResetBringsAPigThatLeftTheBoundsBackToThePivot()
        {
            // Starting at (1000,200) with no impulse must count as out of bounds, since a single
            // frame brings the pig back to the pivot.
            var pig = Throw(new Vector2(1000, 200), Vector2.Zero);
            Frames(1);
            Assert.Equal(BodyType.Static, pig.BodyType);
            Assert.Equal(Pivot / 50f, pig.Position);
        }

        [Fact]
        public void HardHitRemovesTheTarget()
        {
            var birds = Field<List<Body>>("birds");
            var target = birds.Last();
            // Drops the pig from 40 px above the target with a downward impulse and allows it up
            // to 30 frames to land the hit.
            Throw(target.Position * 50f - new Vector2(0, 40), new Vector2(0, 6));
            for (int i = 0; i < 30 && birds.Contains(target); i++)
                Frames(1);
            Assert.DoesNotContain(target, birds);
            Assert.False(InWorld(target));
        }

        [Fact]
        public void PigHitShattersTheBrickIntoPiecesWhereItStood()
        {
            var bricks = Field<List<Body>>("bricks");
            var brick = bricks[0];
            Throw(brick.Position * 50f - new Vector2(45, 0), new Vector2(6, 0));
            for (int i = 0; i < 30 && bricks.Contains(brick); i++)
                Frames(1);
            Assert.DoesNotContain(brick, bricks);
            Assert.False(InWorld(brick));
            var pieces = Field<List<Body>>("brickPiece");
            Assert.Equal(20, pieces.Count);
            // The removed brick still reports its last position, and all 20 pieces start there.
            Assert.All(pieces, piece => Assert.Equal(brick.Position, piece.Position));
        }

        [Fact]
        public void AudioLibraryServesEverySoundAndNoOther()
        {
            var audio = Field<object>("audio");
            Assert.All(new[]
            {
                Call(audio, "BackgroundTrack", 0), Call(audio, "Explosion", 0), Call(audio, "Explosion", 1),
                Call(audio, "Pigshot"), Call(audio, "Bird"),
            }, sound => Assert.IsType<SoundEffect>(sound));
            var error = Assert.Throws<TargetInvocationException>(() => Call(audio, "BackgroundTrack", 1));
            Assert.IsType<IndexOutOfRangeException>(error.InnerException);
        }
    }
}
