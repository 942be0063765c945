/*
 * Entry point that creates the game, runs its loop, and disposes it on exit.
 */
using System;

namespace Shmup
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (var game = new Game())
                game.Run();
        }
    }
}
