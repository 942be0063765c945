// Stand-in for MoonTools.Core.Bonk, which no package registry here serves: rectangle shapes, a
// spatial hash for broad-phase lookups and an exact overlap test, with only the members the game
// calls. The overlap test separates convex outlines along their edge normals.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using MoonTools.Core.Structs;

namespace MoonTools.Core.Bonk
{
    public interface IShape2D
    {
        /// <summary>
        /// The corners of the convex outline, placed by the transform, in order around it.
        /// </summary>
        Vector2[] Vertices(Transform2D transform);
    }

    public struct Rectangle : IShape2D
    {
        public int MinX { get; }
        public int MinY { get; }
        public int MaxX { get; }
        public int MaxY { get; }

        public Rectangle(int minX, int minY, int maxX, int maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public Vector2[] Vertices(Transform2D transform) => new[]
        {
            transform.Apply(new Vector2(MinX, MinY)),
            transform.Apply(new Vector2(MaxX, MinY)),
            transform.Apply(new Vector2(MaxX, MaxY)),
            transform.Apply(new Vector2(MinX, MaxY)),
        };
    }

    public class SpatialHash<T> where T : IEquatable<T>
    {
        readonly int cellSize;
        readonly Dictionary<(int, int), List<(T, IShape2D, Transform2D)>> cells = new Dictionary<(int, int), List<(T, IShape2D, Transform2D)>>();

        public SpatialHash(int cellSize) { this.cellSize = cellSize; }

        IEnumerable<(int, int)> Cells(IShape2D shape, Transform2D transform)
        {
            var vertices = shape.Vertices(transform);
            int Cell(float value) => (int)MathF.Floor(value / cellSize);
            for (var x = Cell(vertices.Min(v => v.X)); x <= Cell(vertices.Max(v => v.X)); x++)
                for (var y = Cell(vertices.Min(v => v.Y)); y <= Cell(vertices.Max(v => v.Y)); y++)
                    yield return (x, y);
        }

        public void Insert(T id, IShape2D shape, Transform2D transform)
        {
            foreach (var cell in Cells(shape, transform))
            {
                if (!cells.TryGetValue(cell, out var entries)) cells.Add(cell, entries = new List<(T, IShape2D, Transform2D)>());
                entries.Add((id, shape, transform));
            }
        }

        /// <summary>
        /// Everything inserted in the cells the shape covers, other than id itself; an entry that
        /// shares several cells with it comes back once for each.
        /// </summary>
        public IEnumerable<(T, IShape2D, Transform2D)> Retrieve(T id, IShape2D shape, Transform2D transform)
        {
            foreach (var cell in Cells(shape, transform))
                if (cells.TryGetValue(cell, out var entries))
                    foreach (var entry in entries)
                        if (!entry.Item1.Equals(id)) yield return entry;
        }

        public void Clear() => cells.Clear();
    }

    public static class GJK2D
    {
        public static bool TestCollision(IShape2D shapeA, Transform2D transformA, IShape2D shapeB, Transform2D transformB)
        {
            var a = shapeA.Vertices(transformA);
            var b = shapeB.Vertices(transformB);
            return !Separated(a, b) && !Separated(b, a);
        }

        /// <summary>
        /// True when one of the outline's edge normals has the two shapes' projections apart.
        /// </summary>
        static bool Separated(Vector2[] outline, Vector2[] other)
        {
            for (var i = 0; i < outline.Length; i++)
            {
                var edge = outline[(i + 1) % outline.Length] - outline[i];
                var normal = new Vector2(-edge.Y, edge.X);
                if (normal == Vector2.Zero) continue;
                var (minA, maxA) = (outline.Min(v => Vector2.Dot(v, normal)), outline.Max(v => Vector2.Dot(v, normal)));
                var (minB, maxB) = (other.Min(v => Vector2.Dot(v, normal)), other.Max(v => Vector2.Dot(v, normal)));
                if (maxA < minB || maxB < minA) return true;
            }
            return false;
        }
    }
}
