/*
 * Sets an entity's ShapeComponent from either a create or an update message, and both are handled
 * identically by building a fresh component from the message's shape and colliding flag. Updates
 * are applied after creates, so if both arrive for one entity in the same frame, the update is the
 * one kept.
 */
using Encompass;
using Shmup.Messages;
using Shmup.Components;

namespace Shmup.Engines
{
    [Receives(typeof(CreateShapeMessage), typeof(UpdateShapeMessage))]
    [Reads(typeof(ShapeComponent))]
    [Writes(typeof(ShapeComponent))]
    public class ShapeEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach (var msg in ReadMessages<CreateShapeMessage>())
            {
                var shape = new ShapeComponent(msg.shape, msg.colliding);
                SetComponent(msg.entity, shape);
            }

            foreach (var msg in ReadMessages<UpdateShapeMessage>())
            {
                var shape = new ShapeComponent(msg.shape, msg.colliding);
                SetComponent(msg.entity, shape);
            }
        }
    }
}
