/*
 * Serializable id, title and description of an achievement.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class StudentAchievement
    {
        public int id;
        public string title;
        public string description;
    }
}
