/*
 * Keeps one running score and its on-screen text. A create request adds a zero score entity and
 * its text. Each later frame adds up that frame's ChangeScoreMessages, sends the new text and
 * moves it so the number grows from a fixed left margin. Only the first ScoreComponent read is
 * ever updated.
 */
using System.Numerics;
using Encompass;
using Microsoft.Xna.Framework.Graphics;
using Shmup.Components;
using Shmup.Messages;

namespace Shmup.Engines
{
    [Reads(
        typeof(ScoreComponent))]
    [Writes(
        typeof(ScoreComponent))]
    [Receives(
        typeof(ChangeScoreMessage),
        typeof(CreateScoreMessage))]
    [Sends(
        typeof(CreateTextMessage),
        typeof(UpdateTextMessage),
        typeof(SetPositionMessage))]
    public class ScoreEngine : Engine
    {
        public override void Update(double dt)
        {
            // only one score
            if (SomeMessage<CreateScoreMessage>())
            {
                var entity = CreateEntity();
                var score = new ScoreComponent { score = 0 };
                SetComponent(entity, score);

                var createText = new CreateTextMessage();
                createText.entity = entity;
                createText.text = score.score.ToString();
                createText.font = Game.smallFont;

                var size = createText.font.MeasureString(createText.text);
                // Placing the text at half its measured size puts its top-left corner at the
                // screen origin.
                createText.position = new MoonTools.Core.Structs.Position2D(size.X / 2f, size.Y / 2f);

                SendMessage(createText);
            }


            if (!SomeComponent<ScoreComponent>()) return;

            var (current, scoreEntity) = ReadComponentIncludingEntity<ScoreComponent>();
            // Several changes in one frame are all summed before the text is refreshed.
            foreach (var msg in ReadMessages<ChangeScoreMessage>())
            {
                current.score += msg.amount;
            }

            // update score text
            var scoreText = new UpdateTextMessage();
            scoreText.entity = scoreEntity;
            scoreText.text = current.score.ToString();

            SendMessage(scoreText);

            // update position
            var textSize = Game.smallFont.MeasureString(scoreText.text);
            // Sets the centre half the text's size plus 8 from the left, so the left edge stays 8
            // in as digits are added.
            var update = new SetPositionMessage { entity = scoreEntity, position = new MoonTools.Core.Structs.Position2D(textSize.X / 2f + 8, textSize.Y / 2f) };
            SendMessage(update);



            // Without this write the summed score would be lost at the end of the frame.
            SetComponent(scoreEntity, current);
        }
    }
}
