/*
 * Asset pairing a text color with a TextMesh Pro font asset.
 */
using UnityEngine;
using TMPro;

[CreateAssetMenu(fileName = "Tab Modifier Data", menuName = "ScriptableObjects/Tab Modifer Data", order = 1)]
public class TabModifierData : ScriptableObject
{
    public Color textColor;
    public TMP_FontAsset fontAsset;
}
