/*
 * Acts on a victory message only while a player entity exists; without one, the message is
 * ignored.
 */
using Encompass;
using Shmup.Components;
using Shmup.Messages;

namespace Shmup.Engines
{
    /// <summary>
    /// On victory, creates a marker entity carrying VictoryComponent and destroys the player and
    /// its life and bomb icons.
    /// </summary>
    [Receives(typeof(VictoryMessage))]
    [Reads(typeof(PlayerComponent), typeof(LifeComponent), typeof(BombComponent))]
    [Writes(typeof(VictoryComponent))]
    public class VictoryEngine : Engine
    {
        public override void Update(double dt)
        {
            // Because this check comes first, once the player has been destroyed, later victory
            // messages create no further markers.
            if (!SomeComponent<PlayerComponent>())
            {
                return;
            }

            // Any number of victory messages in one frame produce a single marker entity.
            if (SomeMessage<VictoryMessage>())
            {
                var e = CreateEntity();
                var comp = new VictoryComponent();
                SetComponent(e, comp);

                // Only the one player entity returned here is destroyed.
                var (_, entity) = ReadComponentIncludingEntity<PlayerComponent>();
                Destroy(entity);
                foreach (var (_, icon) in ReadComponentsIncludingEntity<LifeComponent>()) Destroy(icon);
                foreach (var (_, icon) in ReadComponentsIncludingEntity<BombComponent>()) Destroy(icon);
            }
        }
    }
}
