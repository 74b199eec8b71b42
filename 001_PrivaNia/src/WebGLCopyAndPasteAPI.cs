/*
 * Class with no members; it holds no state and does nothing by itself.
 */
using UnityEngine;

public class WebGLCopyAndPasteAPI{
}
