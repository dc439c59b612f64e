using UnityEngine;

/// <summary>
/// Pools skid marks: a mark follows a skidding hover point, then stays lying where it ended.
/// </summary>
public class SkidManager : MonoBehaviour
{
    public static SkidManager instance;

    public GameObject skidPrefab;
    public int maxCountSkids    = 20;

    GameObject[] polledSkids;
    int oldest;

    void Awake()
    {
        instance = this;

        polledSkids = new GameObject[maxCountSkids];
        for (int i = 0; i < maxCountSkids; i++)
        {
            polledSkids[i] = Instantiate(skidPrefab);
            polledSkids[i].GetComponent<Transform>().SetParent(transform);
            polledSkids[i].SetActive(false);
        }
    }

    /// <summary>
    /// Takes the oldest mark, puts it at the hover point and makes it follow it.
    /// </summary>
    public void MarkSkid(Transform hoverPoint)
    {
        GameObject skid = polledSkids[oldest];
        oldest          = (oldest + 1) % polledSkids.Length;

        Transform t     = skid.GetComponent<Transform>();
        t.SetParent(hoverPoint);
        t.position      = hoverPoint.position;
        t.rotation      = hoverPoint.rotation;
        skid.SetActive(true);
    }

    /// <summary>
    /// Hands the mark that follows the hover point back under the manager, where it stays.
    /// </summary>
    public void UnMarkSkid(Transform hoverPoint)
    {
        for (int i = 0; i < polledSkids.Length; i++)
        {
            Transform t = polledSkids[i].GetComponent<Transform>();
            if (t.parent == hoverPoint)
            {
                t.SetParent(transform);
            }
        }
    }
}
