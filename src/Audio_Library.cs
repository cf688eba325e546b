/*
 * Loads five sound effects from content once, at construction, and hands them out through getters.
 * Background tracks and explosions are kept in arrays addressed by index. BackgroundTrack accepts
 * only index 0 and Explosion accepts 0 or 1; any other index throws IndexOutOfRangeException.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
#endregion

namespace AngryPig
{
    class Audio_Library
    {
        SoundEffect pigshot;
        SoundEffect bird;
        /// <summary>
        /// One-slot array, so the background track is reached through an index like the explosions.
        /// </summary>
        SoundEffect[] backgroundTrack = new SoundEffect[1];
        SoundEffect[] explosion = new SoundEffect[2];

        public Audio_Library(ContentManager Content)
        {
            // Every sound is loaded here, so a missing asset makes the constructor throw.
            backgroundTrack[0] = Content.Load<SoundEffect>(@"Audios\light destroyed a1");

            explosion[0] = Content.Load<SoundEffect>(@"Audios/wood damage a1");
            explosion[1] = Content.Load<SoundEffect>(@"Audios/wood damage a2");
            pigshot = Content.Load<SoundEffect>(@"Audios/bird 03 flying");
            bird = Content.Load<SoundEffect>(@"Audios/bird 04 flying");
        }

        /// <summary>
        /// Returns the loaded track without playing it; the caller decides when to call Play.
        /// </summary>
        public SoundEffect BackgroundTrack(int index)
        {
            return backgroundTrack[index];
        }

        public SoundEffect Explosion(int index)
        {
            return explosion[index];
        }

        /// <summary>
        /// The game plays this once when its content loads.
        /// </summary>
        public SoundEffect Pigshot()
        {
            return pigshot;
        }

        public SoundEffect Bird()
        {
            return bird;
        }

    }
}
