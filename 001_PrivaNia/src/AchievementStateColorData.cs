/*
 * Asset, created from the editor's Create menu, holding three colors: header, container and
 * description text.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement State Color Data", menuName = "ScriptableObjects/Achievement State Color Data", order = 1)]
public class AchievementStateColorData : ScriptableObject
{
    public Color headerColor;
    public Color containerColor;
    public Color descriptionTextColor;
}
