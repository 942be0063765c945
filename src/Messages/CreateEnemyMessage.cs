using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// Asks EnemyEngine for one random enemy.
    /// </summary>
    public struct CreateEnemyMessage : IMessage { }
}
