/*
 * Contract for an achievement backend tied to a user: query, complete or reset achievements by id,
 * and read or write integer and float stats.
 */
namespace Achievements
{
    public interface IAchievementsHandler
    {
        string UserId { get; }
        bool IsAchievementCompleted(string achId);
        void SetAchievementCompleted(string achId);
        void ResetAchievement(string achId);
        void SetStatInt(string statId, int statValue);
        void SetStatFloat(string statId, float statValue);
        int GetStatInt(string statId);
        float GetStatFloat(string statId);
    }
}
