/*
 * Creates, steers, removes and moves bullet entities. A CreateBulletMessage yields a new entity
 * with a BulletComponent and a sprite request. An UpdateBulletMessage replaces a bullet's
 * direction and speed, and a DeactivateBulletMessage destroys the bullet. Every bullet in the
 * collection read at the start of the update is then sent a position change.
 */
using Encompass;
using Shmup.Components;
using Shmup.Messages;

namespace Shmup.Engines
{
    [Reads(typeof(BulletComponent), typeof(SpriteComponent), typeof(ShapeComponent), typeof(TransformComponent))]
    [Writes(typeof(BulletComponent))]
    [Receives(typeof(CreateBulletMessage), typeof(DeactivateBulletMessage), typeof(UpdateBulletMessage))]
    [Sends(typeof(CreateSpriteMessage), typeof(UpdatePositionMessage), typeof(UpdateSpriteMessage), typeof(UpdateShapeMessage), typeof(SetPositionMessage))]
    public class BulletEngine : Engine
    {
        public override void Update(double dt)
        {
            // This collection is read before any of this update's messages are handled, and the
            // movement loop at the end iterates it.
            var bullets = ReadComponentsIncludingEntity<BulletComponent>();

            foreach (var msg in ReadMessages<CreateBulletMessage>())
            {

                var entity = CreateEntity();

                var bullet = new BulletComponent(msg.direction, msg.damages, msg.speed, true, msg.owner);

                SetComponent(entity, bullet);

                CreateSpriteMessage csm;
                csm.color = Microsoft.Xna.Framework.Color.White;
                csm.entity = entity;
                csm.texture = msg.sprite;
                csm.position = msg.position;
                csm.scale = System.Numerics.Vector2.One;
                csm.layer = 0;
                csm.frame = 0;
                csm.frames = msg.frames;
                csm.frameTime = msg.frameTime;
                csm.render = true;

                SendMessage(csm);
            }

            foreach (var msg in ReadMessages<UpdateBulletMessage>())
            {
                var bul = GetComponent<BulletComponent>(msg.entity);
                bul.direction = msg.newDirection;
                bul.speed = msg.newSpeed;

                SetComponent(msg.entity, bul);
            }

            foreach (var msg in ReadMessages<DeactivateBulletMessage>())
                Destroy(msg.entity);

            foreach (var (bullet, entity) in bullets)
            {
                UpdatePositionMessage upm;
                upm.entity = entity;
                // Direction is not normalized here, so its length scales the speed. For example,
                // direction (0,-1), speed 300 and dt 0.016 give a move of (0,-4.8).
                upm.deltaPosition = bullet.direction * bullet.speed * (float)dt;
                SendMessage(upm);
            }
        }
    }
}
