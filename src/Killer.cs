using UnityEngine;
using System.Collections;

/// <summary>
/// Hides a pooled effect after a while and hands it back to its pool.
/// </summary>
public class Killer : MonoBehaviour
{
    public void Kill(float t, Transform parent) { StartCoroutine(KillIE(t, parent)); }

    IEnumerator KillIE(float t, Transform parent)
    {
        while (t > 0)
        {
            t -= Time.deltaTime;
            yield return null;
        }

        transform.SetParent(parent);
        gameObject.SetActive(false);
    }
}
