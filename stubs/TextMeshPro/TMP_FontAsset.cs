// Stand-in for TMPro.TMP_FontAsset (TextMeshPro package): a font asset, referenced by name only.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }
}
