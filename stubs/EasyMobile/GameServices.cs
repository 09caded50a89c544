// Stand-in for Easy Mobile's game services: leaderboard ids looked up in the settings.
using System.Linq;

namespace EasyMobile
{
    public static class GameServiceManager
    {
        public static Leaderboard GetLeaderboardByName(string name) =>
            EM_Settings.GameServices.Leaderboards.FirstOrDefault(l => l.Name == name);
    }
}
