/*
 * Input actions, used as the keys of the options bindings and carried by InputMessage.
 */
using Encompass;

namespace Shmup.Messages
{
    public enum Action { Up, Down, Left, Right, Shoot, Bomb, Pause }
}
