/*
 * Spawns blood droplets from CreateBloodMessage and moves them on every update. Each requested
 * drop becomes a new entity with two parts: a "blood" sprite, which is sent as a message for
 * another engine to build, and a BloodComponent holding the drop's launch velocity. On each
 * update, every drop is moved by a position message. It then gets gravity added, is pulled toward
 * the player when close, and is destroyed once it is below the bottom of the render target.
 */
using System;
using Encompass;
using Shmup.Messages;
using Shmup.Components;
using Microsoft.Xna.Framework;
using System.Numerics;
using Vector2 = System.Numerics.Vector2;

namespace Shmup.Engines
{
    [Reads(typeof(BloodComponent), typeof(TransformComponent), typeof(PlayerComponent))]
    [Writes(typeof(BloodComponent))]
    [Receives(typeof(CreateBloodMessage))]
    [Sends(typeof(UpdatePositionMessage), typeof(CreateSpriteMessage))]
    public class BloodEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach (var msg in ReadMessages<CreateBloodMessage>())
            {
                for (int i = 0; i < msg.amount; i++)
                {
                    var entity = CreateEntity();

                    var (bloodTex, bloodFrames, bloodFrametime) = Game.GetSprite("blood");
                    CreateSpriteMessage csm;
                    csm.entity = entity;
                    csm.color = Color.White;
                    csm.frame = RNG.GetInt(0, bloodFrames);
                    csm.frames = bloodFrames;
                    csm.frameTime = bloodFrametime;
                    csm.layer = 0;
                    csm.position = msg.position;
                    csm.render = true;
                    csm.scale = System.Numerics.Vector2.One;
                    csm.texture = bloodTex;

                    SendMessage(csm);

                    // The angle is uniform around the circle, and the square root on the power
                    // spreads drops evenly over a disc of radius maxVelocity instead of bunching
                    // them at its centre. For example, a draw of 0.25 gives half of maxVelocity.
                    float angle = RNG.GetFloat(0f, 1f) * 2f * MathF.PI;
                    float power = msg.maxVelocity * MathF.Sqrt(RNG.GetFloat(0f,1f));
                    BloodComponent blood = new BloodComponent(Vector2.UnitX * power * MathF.Cos(angle) + Vector2.UnitY * power * MathF.Sin(angle));

                    SetComponent(entity, blood);
                }
            }

            foreach (var (blood, entity) in ReadComponentsIncludingEntity<BloodComponent>())
            {
                var transform = GetComponent<TransformComponent>(entity);

                var newBlood = blood;

                newBlood.lifetime += (float)dt;

                UpdatePositionMessage upm;
                // The move uses the velocity from before this update's gravity is added, so
                // gravity first affects movement on the next update.
                upm.deltaPosition = blood.velocity * (float)dt;
                upm.entity = entity;
                
                SendMessage(upm);
                
                // Gravity adds 10 to the downward velocity on each update, with no scaling by dt.
                newBlood.velocity += Vector2.UnitY * 10f;

                if (SomeComponent<PlayerComponent>())
                {
                    var playerEntity = ReadComponentIncludingEntity<PlayerComponent>().Item2;
                    var playerT = GetComponent<TransformComponent>(playerEntity);
                    // 16*16*16 is 4096, so this compares squared distance against 64 pixels: only
                    // drops within 64 of the player are pulled in.
                    if (Vector2.DistanceSquared(playerT.transform.Position.ToVector2(), transform.transform.Position.ToVector2()) < 16 * 16 * 16)
                    {
                        newBlood.velocity = Vector2.Zero;
                        // Inside that range, any fall speed is discarded and the drop moves
                        // straight at the player at 512, or stays put if it is already on them.
                        if (playerT.transform.Position - transform.transform.Position != Vector2.Zero)
                            newBlood.velocity = Vector2.Normalize(playerT.transform.Position - transform.transform.Position) * 512f;
                    }
                }

                // This reads the transform from the start of the update, before the move sent
                // above, so the test runs against the drop's previous position.
                if (transform.transform.Position.Y > Game.renderTarget.Height)
                    Destroy(entity);

                SetComponent(entity, newBlood);
            }
        }
    }
}
