// Stand-in for MoonTools.Core.Structs, which no package registry here serves: a 2D position and
// a transform (position, rotation in radians, scale), with only the members the game calls.
using System;
using System.Numerics;

namespace MoonTools.Core.Structs
{
    public struct Position2D
    {
        public float X { get; }
        public float Y { get; }

        public Position2D(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Vector2 ToVector2() => new Vector2(X, Y);

        public static Position2D operator +(Position2D a, Position2D b) => new Position2D(a.X + b.X, a.Y + b.Y);
        public static Position2D operator +(Position2D a, Vector2 b) => new Position2D(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Position2D a, Position2D b) => new Vector2(a.X - b.X, a.Y - b.Y);
    }

    public struct Transform2D
    {
        public Position2D Position { get; }
        public float Rotation { get; }
        public Vector2 Scale { get; }

        public Transform2D(Position2D position, float rotation, Vector2 scale)
        {
            Position = position;
            Rotation = rotation;
            Scale = scale;
        }

        /// <summary>
        /// Places a point given in the shape's own space: scaled, then rotated, then moved.
        /// </summary>
        public Vector2 Apply(Vector2 point)
        {
            var scaled = point * Scale;
            var (sin, cos) = MathF.SinCos(Rotation);
            return new Vector2(scaled.X * cos - scaled.Y * sin, scaled.X * sin + scaled.Y * cos) + Position.ToVector2();
        }
    }
}
