/*
 * Parts of a character's body, including its expression.
 */
namespace PrivaNia
{
    public enum BodyPart
    {
        Head,
        Face,
        Torso,
        Expression
    }
}
