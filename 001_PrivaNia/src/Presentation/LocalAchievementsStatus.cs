/*
 * Tracks which of nine local achievements are unlocked and raises an event the first time each one
 * unlocks. A ScriptableObject wraps the status so scenes can share it. Unlock ignores indices that
 * are out of range and indices already unlocked. Reset clears every flag without raising any
 * event.
 */
using System;
using UnityEngine;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Local Achievements Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Local Achievements Status Data")]
    public class LocalAchievementsStatusData : ScriptableObject
    {
        public LocalAchievementsStatus data;
    }

    public class LocalAchievementsStatus
    {
        /// <summary>
        /// Fixes the array length; valid indices for Unlock are 0 to 8.
        /// </summary>
        private const int localAchievementsCount = 9; 
        public event Action<int> OnUnlocked;
        public bool[] unlocked;

        public LocalAchievementsStatus()
        {
            unlocked = new bool[localAchievementsCount];
        }

        /// <summary>
        /// Example: Unlock(3) twice sets the flag and fires OnUnlocked once, while Unlock(9) or
        /// Unlock(-1) returns without any change.
        /// </summary>
        public void Unlock(int index)
        {
            if(index < 0 || index >= unlocked.Length)
                return;

            if(unlocked[index])
                return;

            unlocked[index] = true;
            OnUnlocked?.Invoke(index);
        }

        /// <summary>
        /// Raises no OnUnlocked event and no other notification, so listeners must refresh
        /// themselves after a reset.
        /// </summary>
        public void Reset()
        {
            for(int i = 0; i < unlocked.Length; i++)
                unlocked[i] = false;
        }
    }


}
