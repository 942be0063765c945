using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// Asks EnemyEngine for the next boss.
    /// </summary>
    public struct CreateBossMessage : IMessage { }
}
