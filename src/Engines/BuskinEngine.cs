/*
 * Turns each CreateBuskinMessage into a visible entity. It requests a "buskin" sprite on the
 * entity named by the message, at a random x above the top edge, and attaches an empty
 * BuskinComponent.
 */
using Encompass;
using Shmup.Messages;
using Shmup.Components;
using Microsoft.Xna.Framework;
using System.Numerics;
using Microsoft.Xna.Framework.Graphics;
using Vector2 = System.Numerics.Vector2;


namespace Shmup.Engines
{
    [Reads(typeof(BuskinComponent), typeof(TransformComponent))]
    [Writes(typeof(BuskinComponent))]
    [Receives(typeof(CreateBuskinMessage))]
    [Sends(typeof(UpdatePositionMessage), typeof(CreateSpriteMessage), typeof(CreateBulletMessage))]
    public class BuskinEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach (var msg in ReadMessages<CreateBuskinMessage>())
            {
                var (texture, frames, frameTime) = Game.GetSprite("buskin");

                // The texture is a horizontal strip of frames, so one frame's width is the texture
                // width divided by the frame count. A 128-wide strip of 4 frames gives 32, which
                // keeps x between 128 and the render width minus 128.
                int width = (int)(texture.Width / (float)frames);

                CreateSpriteMessage csm;
                csm.color = Color.White;
                csm.entity = msg.entity;
                csm.texture = texture;
                // A y of minus twice the texture height starts the sprite above the visible top
                // edge.
                csm.position = new MoonTools.Core.Structs.Position2D(RNG.GetInt(width * 4, Game.renderTarget.Width - width * 4), -csm.texture.Height * 2);
                csm.scale = Vector2.One;
                csm.layer = 1;
                csm.frame = 0;
                csm.frames = frames;
                csm.frameTime = frameTime;
                csm.render = true;

                SendMessage(csm);

                SetComponent(msg.entity, new BuskinComponent());
            }

            foreach (var (buskin, entity) in ReadComponentsIncludingEntity<BuskinComponent>())
            {
            }
        }
    }
}
