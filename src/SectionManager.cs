using UnityEngine;

/// <summary>
/// Keeps the track endless: sections left far behind the car are emptied, moved ahead of the
/// others and filled with new blocks and fuel.
/// </summary>
public class SectionManager : MonoBehaviour
{
    public static SectionManager instance;

    public Transform[] sections;

    /// <summary>
    /// Length of a section in z; BlockManager's obstacle grid spans z -50..50.
    /// </summary>
    public float sectionLength = 100f;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Called when the car enters the trigger of the section at pos; every section more than one
    /// length behind it goes past the farthest one.
    /// </summary>
    public void CarInTrigger(Vector3 pos)
    {
        for (int i = 0; i < sections.Length; i++)
        {
            Transform section = sections[i];

            if (pos.z - section.position.z > sectionLength)
            {
                BlockManager.instance.EraseSection(section);
                FuelManager.instance.EraseFuelFromSection(section);

                float farthest = section.position.z;
                for (int j = 0; j < sections.Length; j++)
                {
                    farthest = System.Math.Max(farthest, sections[j].position.z);
                }
                section.position = new Vector3(section.position.x, section.position.y, farthest + sectionLength);

                // Blocks first, so the fuel spot check sees them.
                BlockManager.instance.FillSection(section);
                FuelManager.instance.FillSection(section);
            }
        }
    }
}
