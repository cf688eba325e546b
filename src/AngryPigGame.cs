/*
 * Runs a slingshot game in an 800x480 window with Farseer physics. LoadContent builds the world
 * from a loaded level, turning rectangles into bricks and circles into birds, and adds a static
 * pig at the pivot, a floor and a pool of fragment bodies. Update drags the pig while the left
 * button is held, launches it on release, resets it when it sleeps or leaves the bounds, then
 * steps the world. The PostSolve callback removes birds on hard contacts and swaps a brick hit by
 * the pig for flying fragments, which Draw renders from the shared lists.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using AngryPig.Data;
#endregion

namespace AngryPig
{
    ///
    /// This is the main type for your game
    ///
    public class AngryPigGame : Microsoft.Xna.Framework.Game
    {
        // Constants
        static readonly Vector2 PivotPoint = new Vector2(70f, 385f);
        const float BirdSize = 30f;
        const float PigSize = 30f;
        /// <summary>
        /// Pixels per physics meter. A 30 px bird is 0.6 m, which matches the 0.3 m circle radius
        /// used for birds and the pig.
        /// </summary>
        const float PhysicsToView = 50f;
        const float ViewToPhysics = 1f / PhysicsToView;
        /// <summary>
        /// Size of the fragment pool that is thrown out whenever the pig breaks a brick.
        /// </summary>
        const int MAX_SIZE = 20;

        //Graphic Variables
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Texture2D background;
        Texture2D pigTexture;
        Texture2D brickTexture;
        Texture2D birdTexture;
        Texture2D brickPiece1;
        Texture2D brickPiece2;
        Texture2D gunleft;
        Texture2D gunright;
        Texture2D gun;

        //Physical Variables
        Body gun1;
        Audio_Library audio;
        /// <summary>
        /// Pooled fragment bodies, created once in LoadContent and repositioned on each brick break
        /// instead of being allocated anew.
        /// </summary>
        Body[] pieceArray = new Body[MAX_SIZE];
        LevelInfo level;
        World world;
        /// <summary>
        /// Bricks, birds and fragments drawn by Draw; PostSolveDelegate removes entries as bodies
        /// are destroyed.
        /// </summary>
        List<Body> bricks = new List<Body>();
        List<Body> birds = new List<Body>();
        Body pig;
        /// <summary>
        /// Kept across frames so Update can detect the frame in which the left button goes from
        /// pressed to released.
        /// </summary>
        MouseState mouseStateLastFrame;
        /// <summary>
        /// Pieces are appended on every break, so the same pooled bodies are added again each time
        /// a brick is hit.
        /// </summary>
        List<Body> brickPiece = new List<Body>();

        public AngryPigGame()
        {
            graphics = new GraphicsDeviceManager(this);
            this.graphics.PreferredBackBufferWidth = 800;
            this.graphics.PreferredBackBufferHeight = 480;
            this.IsMouseVisible = true;
            Content.RootDirectory = "Content";
            // Sounds load here, so RootDirectory must already be set on the line above.
            audio = new Audio_Library(Content);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            audio.Pigshot().Play();

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Load textures

            background = Content.Load<Texture2D>(@"Textures/INGAME_PARALLAX_1");
            pigTexture = Content.Load<Texture2D>(@"Textures/Element130");
            brickTexture = Content.Load<Texture2D>(@"Textures/Element156");
            birdTexture = Content.Load<Texture2D>(@"Textures/Element130");

            brickPiece1 = Content.Load<Texture2D>(@"Textures/Element52");
            brickPiece2 = Content.Load<Texture2D>(@"Textures/Element53");

            gunleft = Content.Load<Texture2D>(@"Gun/Element166");
            gunright = Content.Load<Texture2D>(@"Gun/Element1");
            gun = Content.Load<Texture2D>(@"Gun/Element28");

            // Load level
            level = Content.Load<LevelInfo>(@"Levels/level01");
            

            // Global Farseer setting, set before the World is created.
            FarseerPhysics.Settings.PositionIterations = 100;
            world = new World(Vector2.UnitY * 9.8f);
            world.ContactManager.PostSolve = PostSolveDelegate;

            // Each fragment is a box half the width and height of the fragment texture, converted
            // to meters.
            for (int i = 0; i < MAX_SIZE; i++)
            {
                pieceArray[i] = BodyFactory.CreateRectangle(world, (brickPiece1.Width/2) * ViewToPhysics, (brickPiece1.Height / 2) * ViewToPhysics, 1);   
            }
            // Only fragments 0 to 9 ignore each other; any pair involving fragments 10 to 19 can
            // still collide.
            for (int i = 0; i < 10; ++i)
            {
                for (int j = i + 1; j < 10; ++j)
                {
                    pieceArray[i].IgnoreCollisionWith(pieceArray[j]);
                }
            }
            // Level sizes and positions are in pixels from the top-left corner. A box at (100,200)
            // sized (40,20) gets its body centre at (120,210) px, which is (2.4,4.2) m.
            foreach (OrientedBox ro in level.ROs)
            {
                var RO = BodyFactory.CreateRectangle(
                    world, ro.Size.X * ViewToPhysics,
                    ro.Size.Y * ViewToPhysics, 1);
                RO.BodyType = BodyType.Dynamic;
                RO.Position = new Vector2(ro.Position.X + ro.Size.X / 2f, ro.Position.Y + ro.Size.Y / 2f) * ViewToPhysics;
                RO.Restitution = 0.2f;
                RO.Friction = 0.8f;
                // Draw reads the box size back from UserData to scale the brick texture.
                RO.UserData = ro;
                // Fragments ignore every brick, so they only meet the floor and each other.
                for (int i = 0; i < MAX_SIZE; i++)
                {
                    pieceArray[i].IgnoreCollisionWith(RO);
                }
                bricks.Add(RO);

            }
            foreach (CircleObject co in level.COs)
            {
                var CO = BodyFactory.CreateCircle(world, 0.3f, 1);
                CO.BodyType = BodyType.Dynamic;
                // Origin is the top-left of a 30 px circle, so adding 15 gives its centre.
                CO.Position = new Vector2(co.Origin.X + 15, co.Origin.Y + 15) * ViewToPhysics;
                CO.Restitution = 0.2f;
                CO.Friction = 0.8f;

                for (int i = 0; i < MAX_SIZE; i++)
                {
                    pieceArray[i].IgnoreCollisionWith(CO);
                }
                birds.Add(CO);
            }

            // The pig stays Static while it is being aimed; Update switches it to Dynamic only on
            // launch.
            pig = BodyFactory.CreateCircle(world, 0.3f, 1);
            pig.BodyType = BodyType.Static;
            pig.Position = PivotPoint * ViewToPhysics;
            pig.Restitution = 0.2f;
            pig.Friction = 0.8f;

            for (int i = 0; i < MAX_SIZE; i++)
            {
                pieceArray[i].IgnoreCollisionWith(pig);
            }
            // The floor is 16 m (800 px) wide and 0.4 m thick, centred at the bottom edge of the
            // window.
            Body floor = BodyFactory.CreateRectangle(world, 16f, 0.4f, 1f);
            floor.BodyType = BodyType.Kinematic;
            floor.Friction = 0.8f;
            floor.Position = new Vector2(400, 480) * ViewToPhysics;

            
        }

        // Clamp the bird position to be
        // no more than 60px and no less than
        // 10px away from the pivot
        Vector2 ClampPosition(Vector2 position)
        {
            // Example with pivot (70,385) and mouse (170,385): distance (-100,0) has length 100,
            // which is clamped to 60, so factor 0.6 gives (130,385). A mouse at (72,385) is pushed
            // out to (80,385).
            Vector2 distance = PivotPoint - position;
            // Handles a zero distance before it is used as a divisor below.
            if (distance == Vector2.Zero)
                return PivotPoint;
            float factor = MathHelper.Clamp(distance.Length(), 10f, 60f) / distance.Length();
            distance.X *= factor;
            distance.Y *= factor;
            return PivotPoint - distance; 
        }

        protected override void Update(GameTime gameTime)
        {
            GamePadState gamePad =GamePad.GetState(PlayerIndex.One);
            if (gamePad.Buttons.Back == ButtonState.Pressed)
                this.Exit();
            MouseState mouse = Mouse.GetState();

            // If left mouse button is down then move the bird to mouse position
            if (mouse.LeftButton == ButtonState.Pressed && pig.BodyType == BodyType.Static)
            {
                //Set pig position to mouse position
                pig.Position = ClampPosition(new Vector2(mouse.X, mouse.Y)) * ViewToPhysics;
            }


            // A launch happens only on the release edge, and only while the pig is still Static,
            // so holding the button after launch does nothing.
            if (mouse.LeftButton == ButtonState.Released && mouseStateLastFrame.LeftButton == ButtonState.Pressed && pig.BodyType == BodyType.Static)
            {
                pig.Position = ClampPosition(new Vector2(mouse.X, mouse.Y)) * ViewToPhysics;
                pig.BodyType = BodyType.Dynamic;

                // The impulse points from the pig back to the pivot, so pulling left launches
                // right. A pig at (10,385) px gives force (60,0) and impulse (6,0).
                Vector2 force = PivotPoint - pig.Position * PhysicsToView;

                pig.ApplyLinearImpulse(force * 0.1f);
                

            }
            // Space resets the pig at any time; otherwise it resets only once it has been
            // launched, the button is up, and it has either fallen asleep or left the bounds.
            if ((mouse.LeftButton == ButtonState.Released && pig.BodyType == BodyType.Dynamic && (!pig.Awake || IsOutsideBounds(pig.Position * PhysicsToView))) || Keyboard.GetState().IsKeyDown(Keys.Space))
            {

                pig.Position = PivotPoint * ViewToPhysics;
                pig.BodyType = BodyType.Static;
            }
            // This must run after both button checks, or the release edge would never be seen.
            mouseStateLastFrame = mouse;

            // Caps each step at 1/30 s, so a 0.1 s frame advances the simulation only 0.033 s.
            world.Step(Math.Min((float)gameTime.ElapsedGameTime.TotalSeconds,1f/30f));

            base.Update(gameTime);
        }
        /// <summary>
        /// Called by Farseer after each contact is solved. Only contacts whose strongest normal
        /// impulse exceeds 2 destroy anything.
        /// </summary>
        private void PostSolveDelegate(FarseerPhysics.Dynamics.Contacts.Contact contact, FarseerPhysics.Dynamics.Contacts.ContactConstraint impulse)
        {
            float maxImpulse = 0.0f;

            for (int i = 0; i < impulse.Manifold.PointCount; ++i)
                maxImpulse = Math.Max(maxImpulse, impulse.Manifold.Points[i].NormalImpulse);

            if (maxImpulse > 2.0f)
            {
                // A bird is removed whichever side of the contact it is on, including when it is
                // hit by a brick or another bird.
                if (birds.Contains(impulse.BodyA))
                {
                    birds.Remove(impulse.BodyA);
                    world.RemoveBody(impulse.BodyA);
                }
                if (birds.Contains(impulse.BodyB))
                {
                    birds.Remove(impulse.BodyB);
                    world.RemoveBody(impulse.BodyB);
                }
                // When the pig hits a brick, the brick is removed and all pooled fragments spawn
                // at its position with random spin and direction.
                if (pig == impulse.BodyA && bricks.Contains(impulse.BodyB))
                {
                   Random randomDirection = new Random();
                   Random randomRotation = new Random();
                   for (int i = 0; i < MAX_SIZE; i++)
                   {
                       int rotation = randomRotation.Next(-10, 10);
                       float yaxis = randomDirection.Next(-10000, 10000) / 1000f;
                       // x is limited to a circle of radius 10 around y. For y = 6, sqrt(64) = 8,
                       // so x is drawn from [-8, 8).
                       float xaxis = randomDirection.Next((int)(-Math.Sqrt(100f-(yaxis*yaxis)))*1000, (int)(Math.Sqrt(100f - (yaxis * yaxis)))*1000)/1000f;
                       Vector2 piecevelocity = new Vector2(xaxis, yaxis);
                       // After normalising, every fragment leaves at 8 m/s (400 px/s), whatever
                       // direction was drawn.
                       piecevelocity.Normalize();
                       piecevelocity.X *= 8;
                       piecevelocity.Y *= 8;
                       bricks.Remove(impulse.BodyB);
                       world.RemoveBody(impulse.BodyB);
                       pieceArray[i].Position = impulse.BodyB.Position;
                       pieceArray[i].Restitution = 0.2f;
                       pieceArray[i].Friction = 0.8f;
                       pieceArray[i].Rotation = rotation;
                       pieceArray[i].AngularVelocity = 100.0f;
                       pieceArray[i].BodyType = BodyType.Dynamic;
                       OrientedBox ro = new OrientedBox();
                       ro.Position = impulse.BodyB.Position;
                       // Draw divides this size by the texture size, so fragments render at about
                       // half scale; for example, a 25 px width gives 12/25 = 0.48.
                       ro.Size = new Vector2(brickPiece1.Width / 2, brickPiece1.Height / 2);
                       pieceArray[i].UserData = ro;
                       brickPiece.Add(pieceArray[i]);
                       pieceArray[i].LinearVelocity = piecevelocity;
                    }
                }
                // Mirror of the branch above, for when the pig is BodyB and the brick is BodyA.
                if (pig == impulse.BodyB && bricks.Contains(impulse.BodyA))
                {
                    Random randomDirection = new Random();
                    Random randomRotation = new Random();
                    for (int i = 0; i < MAX_SIZE; i++)
                    {
                        int rotation = randomRotation.Next(-10, 10);
                        float yaxis = randomDirection.Next(-10000, 10000) / 1000f;
                        float xaxis = randomDirection.Next((int)(-Math.Sqrt(100f - (yaxis * yaxis))) * 1000, (int)(Math.Sqrt(100f - (yaxis * yaxis))) * 1000) / 1000f;
                        Vector2 piecevelocity = new Vector2(xaxis, yaxis);
                        piecevelocity.Normalize();
                        piecevelocity.X *= 8;
                        piecevelocity.Y *= 8;
                        bricks.Remove(impulse.BodyA);
                        world.RemoveBody(impulse.BodyA);
                        pieceArray[i].Position = impulse.BodyA.Position;
                        pieceArray[i].Restitution = 0.2f;
                        pieceArray[i].Friction = 0.8f;
                        pieceArray[i].Rotation = rotation;
                        pieceArray[i].AngularVelocity = 100.0f;
                        pieceArray[i].BodyType = BodyType.Dynamic;
                        OrientedBox ro = new OrientedBox();
                        ro.Position = impulse.BodyA.Position;
                        ro.Size = new Vector2(brickPiece1.Width / 2, brickPiece1.Height / 2);
                        pieceArray[i].UserData = ro;
                        brickPiece.Add(pieceArray[i]);
                        pieceArray[i].LinearVelocity = piecevelocity;
                    }
                }

            }
        }


        bool IsOutsideBounds(Vector2 position)
        {
            // Allows a 100 px margin around the 800x480 window, so x in [-100, 900) and y in
            // [-100, 500) count as inside; a pig at x = 950 px is outside.
            return !new Rectangle(-100, -100, 1000, 600).Contains(new Point((int)position.X, (int)position.Y));
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // Draw order sets layering: background, fragments, bricks, birds, pig, then the
            // slingshot images on top.
            spriteBatch.Begin();
            //Draws background
            spriteBatch.Draw(background, GraphicsDevice.Viewport.Bounds,Color.White);

            //Draws Brick Pieces
            foreach (var body in brickPiece)
            {
                // Bodies are centred, so the texture's centre is used as the origin and scaled to
                // the box size stored in UserData.
                spriteBatch.Draw(brickPiece1, body.Position * PhysicsToView, null, Color.White, body.Rotation, new Vector2(brickPiece1.Width * 0.5f, brickPiece1.Height * 0.5f), new Vector2(((OrientedBox)body.UserData).Size.X / brickPiece1.Width, ((OrientedBox)body.UserData).Size.Y / brickPiece1.Height), SpriteEffects.None, 0f);
            }

            //Draws Level bricks
            foreach (var body in bricks)
            {
                spriteBatch.Draw(brickTexture, body.Position * PhysicsToView, null, Color.White, body.Rotation, new Vector2(brickTexture.Width * 0.5f, brickTexture.Height * 0.5f), new Vector2(((OrientedBox)body.UserData).Size.X / brickTexture.Width, ((OrientedBox)body.UserData).Size.Y / brickTexture.Height), SpriteEffects.None, 0f);
            }

            //Draws Birds
            foreach (var body in birds)
            {
                spriteBatch.Draw(birdTexture, body.Position * PhysicsToView, null, Color.White, body.Rotation, new Vector2(birdTexture.Width * 0.5f, birdTexture.Height * 0.5f), new Vector2(BirdSize / birdTexture.Width, BirdSize / birdTexture.Height), SpriteEffects.None, 0f);
            }
            spriteBatch.Draw(pigTexture, pig.Position * PhysicsToView, null, Color.White, pig.Rotation, new Vector2(pigTexture.Width * 0.5f, pigTexture.Height * 0.5f), new Vector2(PigSize / pigTexture.Width, PigSize / pigTexture.Height), SpriteEffects.None, 0f);
            
            // The slingshot images use fixed pixel rectangles near the pivot at (70,385) and are
            // drawn after the pig, so the pig appears behind them.
            spriteBatch.Draw(gunleft, new Rectangle(48, 381, 30, 45), Color.White);
            spriteBatch.Draw(gunright, new Rectangle(69, 384, 30, 70), Color.White);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
