/*
 * An absolute position; TransformEngine applies it over any delta already queued for the entity.
 */
using System.Numerics;
using Encompass;
using MoonTools.Core.Structs;

namespace Shmup.Messages
{
    public struct SetPositionMessage : IMessage
    {
        public Entity entity;
        public Position2D position;
    }
}
