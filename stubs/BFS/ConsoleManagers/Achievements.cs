// Stand-in for the maker's platform achievements service: progress per user kept in memory.
using System;
using System.Collections.Generic;
using BFS.ConsoleManagers.User;
using UnityEngine;

namespace BFS.ConsoleManagers.Achievements
{
    public class AchievementData
    {
        public int m_ID;
        public string m_Title;
        public int m_Total;

        public AchievementData(int id, string title, string descriptionUnlocked, string descriptionLocked, int total,
            string googlePlayGamesID, string steamID, string appleGameCenterID)
        {
            m_ID = id;
            m_Title = title;
            m_Total = total;
        }
    }

    public class AchievementsManager : MonoBehaviourSingletonPersistent<AchievementsManager>
    {
        public static event Action<AchievementData> OnAchievementCompleted;

        private readonly Dictionary<(string user, int id), int> progress = new Dictionary<(string user, int id), int>();

        private static string Key(IConsoleUser user) => user?.UserID ?? "";

        public int GetAchievementProgress(IConsoleUser user, AchievementData achievement)
        {
            return progress.TryGetValue((Key(user), achievement.m_ID), out int value) ? value : 0;
        }

        public bool HasCompletedAchievement(AchievementData achievement)
        {
            return GetAchievementProgress(ConsoleUserManager.Instance.PrimaryUser, achievement) >= achievement.m_Total;
        }

        // Adds to the user's progress, capped at the total; reaching the total completes the achievement.
        public void UpdateAchievementProgress(IConsoleUser user, AchievementData achievement, int valueToAdd)
        {
            int before = GetAchievementProgress(user, achievement);
            if (before >= achievement.m_Total)
            {
                return;
            }
            int after = Mathf.Min(achievement.m_Total, before + valueToAdd);
            progress[(Key(user), achievement.m_ID)] = after;
            if (after >= achievement.m_Total)
            {
                Debug.Log($"[Platform] Achievement completed: {achievement.m_Title}");
                OnAchievementCompleted?.Invoke(achievement);
            }
        }

        public static void ResetStandIn()
        {
            OnAchievementCompleted = null;
        }
    }
}
