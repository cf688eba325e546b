using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AngryPig.Data
{
    /// <summary>
    /// A level as it is stored in content: its bricks and its targets.
    /// </summary>
    public class LevelInfo
    {
        public List<OrientedBox> ROs = new List<OrientedBox>();
        public List<CircleObject> COs = new List<CircleObject>();
    }

    /// <summary>
    /// A brick, in pixels; Position is its top-left corner.
    /// </summary>
    public class OrientedBox
    {
        public Vector2 Position;
        public Vector2 Size;
    }

    /// <summary>
    /// A target; Origin is the top-left corner of its 30 px circle.
    /// </summary>
    public class CircleObject
    {
        public Vector2 Origin;
    }
}
