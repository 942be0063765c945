/*
 * Applies each frame's transform requests to TransformComponent. Create messages set a new
 * component right away. Position deltas, absolute positions and scales are then merged per entity
 * in a dictionary, in that order, so a SetPositionMessage overrides any accumulated delta for the
 * same entity. The gathered transforms are written together at the end. A scale change for an
 * entity that has no pending position change is written directly instead of being queued.
 */
using Encompass;
using Shmup.Messages;
using Shmup.Components;
using MoonTools.Core.Structs;
using System.Collections.Generic;

namespace Shmup.Engines
{
    [Receives(typeof(SetScaleMessage))]
    [Receives(typeof(SetPositionMessage))]
    [Receives(typeof(CreateTransformMessage))]
    [Receives(typeof(UpdatePositionMessage))]
    [Reads(typeof(TransformComponent))]
    [Writes(typeof(TransformComponent))]
    public class TransformEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach (CreateTransformMessage message in ReadMessages<CreateTransformMessage>())
            {
                var transformComponent = new TransformComponent(message.transform);
                SetComponent(message.entity, transformComponent);
            }

            // Keeps one pending transform per entity, so several messages for the same entity
            // combine instead of each write replacing the last.
            var scheduledTransforms = new Dictionary<Entity, TransformComponent>();

            foreach (UpdatePositionMessage message in ReadMessages<UpdatePositionMessage>())
            {
                // for the most recent transform
                var eTransform = GetComponent<TransformComponent>(message.entity);

                // The first delta for an entity builds on its stored transform, and later deltas
                // add to the pending position. For example, stored (10,10) with deltas (1,0) and
                // (0,2) ends at (11,12).
                if (!scheduledTransforms.ContainsKey(message.entity))
                {
                    var transformComponent = new TransformComponent(new Transform2D(eTransform.transform.Position + message.deltaPosition, eTransform.transform.Rotation, eTransform.transform.Scale));
                    scheduledTransforms.Add(message.entity, transformComponent);
                }
                else
                {
                    var transformComponent = scheduledTransforms[message.entity];
                    scheduledTransforms[message.entity] = new TransformComponent(new Transform2D(transformComponent.transform.Position + message.deltaPosition, eTransform.transform.Rotation, eTransform.transform.Scale));
                }
            }

            foreach (SetPositionMessage message in ReadMessages<SetPositionMessage>())
            {
                // An absolute position discards any accumulated delta but keeps the pending
                // rotation and scale.
                if (scheduledTransforms.ContainsKey(message.entity))
                {
                    var transformComponent = scheduledTransforms[message.entity];
                    scheduledTransforms[message.entity] = new TransformComponent(new Transform2D(message.position, transformComponent.transform.Rotation, transformComponent.transform.Scale));
                }
                else
                {
                    var eTransform = GetComponent<TransformComponent>(message.entity);
                    var transformComponent = new TransformComponent(new Transform2D(message.position, eTransform.transform.Rotation, eTransform.transform.Scale));
                    scheduledTransforms.Add(message.entity, transformComponent);
                }
            }

            foreach (SetScaleMessage message in ReadMessages<SetScaleMessage>())
            {
                // The new scale keeps whatever position is already pending, including any delta or
                // absolute position from the earlier loops.
                if (scheduledTransforms.ContainsKey(message.entity))
                {
                    var transformComponent = scheduledTransforms[message.entity];
                    scheduledTransforms[message.entity] = new TransformComponent(new Transform2D(transformComponent.transform.Position, transformComponent.transform.Rotation, message.scale));
                }
                else
                {
                    // This entity has no pending entry and no later step adds one, so the final
                    // loop will not overwrite this direct write.
                    var eTransform = GetComponent<TransformComponent>(message.entity);
                    SetComponent(message.entity, new TransformComponent(new Transform2D(eTransform.transform.Position, eTransform.transform.Rotation, message.scale)));
                }
            }

            // save all components gathered
            foreach (var pair in scheduledTransforms)
            {
                // Each entity gets one SetComponent here with the combined result of all its
                // messages.
                SetComponent(pair.Key, pair.Value);
            }
        }
    }
}
