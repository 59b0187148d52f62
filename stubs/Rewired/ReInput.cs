// Stand-in for Rewired's ReInput: the input manager; it is ready, and its players receive no input.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public static bool isReady => true;

        public static PlayerHelper players { get; } = new PlayerHelper();

        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!_players.TryGetValue(playerId, out Player player))
                {
                    player = new Player(playerId);
                    _players[playerId] = player;
                }

                return player;
            }
        }
    }
}
