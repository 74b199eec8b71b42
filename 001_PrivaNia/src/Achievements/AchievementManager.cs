/*
 * Keeps properties and achievements in two name-keyed dictionaries and unlocks an achievement once
 * every property it lists is active. Registering a property subscribes the parameterless
 * CheckAchievements to its OnActivate event. Property's Value setter raises that event whenever
 * the new value meets its condition, so checks run on their own as values change. Each newly
 * unlocked achievement raises OnAchievementUnlocked with its name and is returned in a list, and
 * achievements already unlocked are skipped until ResetAchievements.
 */
using System;
using System.Collections.Generic;

namespace PrivaNia.Achievements
{
    public class AchievementManager
    {
        public event Action<string> OnAchievementUnlocked;

        private Dictionary<string,Property> properties;
        private Dictionary<string, Achievement> achievements;

        public AchievementManager()
        {
            properties = new Dictionary<string, Property>();
            achievements = new Dictionary<string, Achievement>();
        }

        public void AddProperty(Property property)
        {
            // Dictionary.Add throws on a name already registered, and the event subscription comes
            // after it, so a duplicate is neither stored nor subscribed twice.
            properties.Add(property.Name, property);
            property.OnActivate += CheckAchievements;
        }

        public void AddAchievement(Achievement achievement)
        {
            achievements.Add(achievement.Name, achievement);
        }

        public void AddProperties(Property[] properties)
        {
            for (int index = 0; index < properties.Length; index++)
            {
                AddProperty(properties[index]);
            }
        }

        public void AddAchievements(Achievement[] achievements)
        {
            for (int index = 0; index < achievements.Length; index++)
            {
                AddAchievement(achievements[index]);
            }
        }

        public Property GetProperty(string name)
        {
            return properties[name];
        }

        public Achievement GetAchievement(string name)
        {
            return achievements[name];
        }

        public void ResetProperties()
        {
            foreach (Property property in properties.Values)
            {
                property.Reset();
            }
        }

        public void ResetAchievements()
        {
            foreach (Achievement achievement in achievements.Values)
            {
                achievement.Reset();
            }
        }

        /// <summary>
        /// Matches the System.Action signature of Property.OnActivate so it can be subscribed in
        /// AddProperty; the list of newly unlocked achievements is discarded.
        /// </summary>
        public void CheckAchievements()
        {
            CheckAchievements(null);
        }

        public List<Achievement> CheckAchievements(List<string> tags = null)
        {
            // Uso de List<Achievement> ao invés de Achievemnt[]
            // Arrays devem ser criados com valor fixo e estático, o que não é
            // o caso aqui, já que podemos desbloquear quantas conquistas forem necessárias
            List<Achievement> unlockedAchievements = new List<Achievement>();
            
            foreach (KeyValuePair<string, Achievement> achievement in achievements)
            {
                Achievement current = achievement.Value;
                if (!current.Unlocked)
                {
                    // Check if all properties is active and unlock achievement
                    int cont = 0;
                    for (int index = 0; index < current.Properties.Length; index++)
                    {
                        string name = current.Properties[index].Name;
                        // Looks up the registered property by name rather than using the instance
                        // held by the achievement, so every name an achievement lists must have
                        // been added here or this throws KeyNotFoundException.
                        if (properties[name].IsActive())
                        {
                            cont++;
                        }
                    }

                    // All properties must be active
                    if (cont == current.Properties.Length)
                    {
                        // Example: an achievement with two properties, one of them active, counts
                        // 1 of 2 and stays locked; one with no properties counts 0 of 0 and
                        // unlocks on the first check.
                        current.Unlock();
                        OnAchievementUnlocked?.Invoke(current.Name);
                        unlockedAchievements.Add(current);
                    }
                }
            }

            return unlockedAchievements;
        }
    }
}
