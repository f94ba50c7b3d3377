// Stand-in for Rewired.ReInput (Rewired input): the entry point to the players.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

            /// <summary>The player with that id, the same object each time.</summary>
            public Player GetPlayer(int playerId)
            {
                if (!players.TryGetValue(playerId, out Player player))
                {
                    player = new Player();
                    players[playerId] = player;
                }
                return player;
            }
        }

        public static PlayerHelper players { get; } = new PlayerHelper();
    }
}
