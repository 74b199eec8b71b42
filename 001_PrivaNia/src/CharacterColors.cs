/*
 * Asset holding an ordered array of colors, created from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Character Colors", menuName = "ScriptableObjects/Character Colors", order = 1)]
public class CharacterColors : ScriptableObject
{
    public Color[] colors;
}
