/*
 * Holds an achievement's name, the properties it needs and an unlocked flag that starts false.
 * Unlock and Reset only set that flag, and the single-property constructor wraps its argument in a
 * one-element array.
 */
namespace PrivaNia.Achievements
{
    public class Achievement
    {
        public string Name { get; }
        public Property[] Properties { get; }
        public bool Unlocked { get; set; }

        public Achievement(string name, Property[] properties)
        {
            Name = name;
            Properties = properties;
            Unlocked = false;
        }

        public Achievement(string name, Property property) : this(name, new Property[] { property })
        {
        }

        public void Unlock()
        {
            Unlocked = true;
        }

        public void Reset()
        {
            Unlocked = false;
        }
    }
}
