/*
 * Deactivates its own GameObject as soon as Start runs.
 */
using UnityEngine;

public class DisableIfOffline : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);
    }
}
