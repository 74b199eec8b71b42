/*
 * Holds a User value as an asset that scenes share.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "UserData", menuName = "ScriptableObjects/Inputs-Outputs/Specific/User Data")]
    public class UserData : ScriptableObject
    {
        public User data;
    }
}
