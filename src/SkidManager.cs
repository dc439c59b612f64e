using UnityEngine;

/// <summary>
/// Pools skid marks: a mark follows a skidding hover point, then stays lying where it ended.
/// </summary>
public class SkidManager : MonoBehaviour
{
    public static SkidManager instance;

    public GameObject skidPrefab;
    public int maxCountSkids    = 20;

    GameObject[] pooledSkids;
    int oldest;

    void Awake()
    {
        instance = this;

        pooledSkids = new GameObject[maxCountSkids];
        for (int i = 0; i < maxCountSkids; i++)
        {
            pooledSkids[i] = Instantiate(skidPrefab);
            pooledSkids[i].GetComponent<Transform>().SetParent(transform);
            pooledSkids[i].SetActive(false);
        }
    }

    /// <summary>
    /// Takes the oldest mark, puts it at the hover point and makes it follow it.
    /// </summary>
    public void MarkSkid(Transform hoverPoint)
    {
        GameObject skid = pooledSkids[oldest];
        oldest          = (oldest + 1) % pooledSkids.Length;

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
        for (int i = 0; i < pooledSkids.Length; i++)
        {
            Transform t = pooledSkids[i].GetComponent<Transform>();
            if (t.parent == hoverPoint)
            {
                t.SetParent(transform);
            }
        }
    }
}
