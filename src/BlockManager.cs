/*
 * Keeps a pool of inactive block objects and scatters them over a section in staggered rows that
 * get denser with each fill. Awake makes maxCountBlocks copies of every prefab under this object.
 * FillSection picks a random spot in each grid cell and asks GetBlock for a free pooled block
 * there, then reparents it to the section. EraseSection hands the section's "Near"-tagged children
 * back to this object and deactivates them, which lets GetBlock reuse them. The static instance is
 * only set in Awake, so other code must not call in before that.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several BlockManagers exist, the last one to wake is the one reached
    /// here.
    /// </summary>
    public static BlockManager instance;

    public GameObject[] blocks;

    Transform parentBlocks;

    List<GameObject> pooledBlocks;

    public int maxCountBlocks   = 20;
    public bool canInstantiate  = true;
    public Vector2 stepLenght   = new Vector2(11, 22);

    public float blockSize      = 5.5f;

    /// <summary>
    /// FillSection uses x as the left edge, relative to the section position, and y as half the
    /// total width: the span is 2 * y wide, 90 units with these defaults.
    /// </summary>
    public Vector2  matrixX     = new Vector2(-45,45);
    public Vector2  matrixZ     = new Vector2(-50,50);
    public Vector2  matrixLenght= new Vector2(8, 8);

    /// <summary>
    /// Rounded to get the block count of the first row, capped at 7. Each FillSection adds 0.05, so
    /// the count rises by one roughly every 20 fills.
    /// </summary>
    public float hardest = 3f;

    void Awake()
    {
        instance = this;

        parentBlocks = gameObject.GetComponent<Transform>();

        pooledBlocks = new List<GameObject>();

        // The pool is filled prefab by prefab, so with 2 prefabs and 20 each it holds 40 objects.
        for (int j = 0; j < blocks.Length; j++)
        {
            for (int i = 0; i < maxCountBlocks; i++)
            {
                GameObject b = Instantiate(blocks[j]);
                b.GetComponent<Transform>().SetParent(parentBlocks);
                b.SetActive(false);
                pooledBlocks.Add(b);
            }
        }
    }

    /// <summary>
    /// Makes as many random picks as the pool has entries. Picks can repeat, so not every entry is
    /// checked. After that it instantiates a random prefab if canInstantiate is set, and otherwise
    /// returns null.
    /// </summary>
    GameObject GetBlock(Vector3 pos, Quaternion rot)
    {
        for (int i = 0; i < pooledBlocks.Count; i++)
        {
            int r = Random.Range(0, pooledBlocks.Count);

            if (!pooledBlocks[r].activeInHierarchy)
            {
                Transform t = pooledBlocks[r].GetComponent<Transform>();
                t.position  = pos;
                t.rotation  = rot;

                pooledBlocks[r].SetActive(true);
                return pooledBlocks[r];
            }
        }

        if (canInstantiate)
        {
            // The new object is added to the pool but not parented to this object; FillSection
            // reparents it to the section straight away.
            GameObject go = Instantiate(blocks[Random.Range(0, blocks.Length)], pos, rot);
            go.SetActive(true);
            pooledBlocks.Add(go);
            return go;
        }

        return null;
    }

    public void FillSection(Transform section)
    {
        Vector3 v           = section.position;
        
        float _forZoneToX   = matrixX.x;
        float _forZoneToZ   = matrixZ.x;

        float blocksPerRow  = Mathf.Round(hardest);
        if(blocksPerRow >= 7) { blocksPerRow = 7; }

        int rowCount        = 3;

        // With matrixX.y 45 and 3 blocks, each cell is 30 wide. With matrixZ.y 50 and 3 rows, each
        // row is about 33.3 deep. The cell width stays fixed even as blocksPerRow changes per row.
        float widthX        = matrixX.y * 2 / blocksPerRow;
        float widthZ        = matrixZ.y * 2 / rowCount;

        for (int r = 0; r < rowCount; r++)
        {
            for (int i = 0; i < blocksPerRow; i++)
            {
                // The position is inset by blockSize from each cell edge. A 30-wide cell with
                // blockSize 5.5 leaves a 19-unit range on x.
                Vector3 pos =   new Vector3(Random.Range(_forZoneToX + blockSize, _forZoneToX + widthX - blockSize), 0, 
                                            Random.Range(_forZoneToZ + blockSize, _forZoneToZ + widthZ - blockSize)) + v;

                GameObject block = GetBlock(pos, Quaternion.identity);
                if (block != null)
                {
                    block.GetComponent<Transform>().SetParent(section);
                }

                _forZoneToX += widthX;
            }

            // Even rows are followed by an offset row that starts half a cell in and holds one
            // block fewer. With 3 blocks this gives rows of 3, 2 and 3. The offset row spans -30
            // to 30.
            if (r % 2 == 0)
            {
                _forZoneToX = matrixX.x + widthX / 2;
                _forZoneToZ += widthZ;
                blocksPerRow--;
            }
            else
            {
                _forZoneToX = matrixX.x;
                _forZoneToZ += widthZ;
                blocksPerRow++;
            }
        }

        hardest += 0.05f;
    }

    #region RemakeZone
    /// <summary>
    /// Children are gathered first and moved afterwards, because reparenting inside the first loop
    /// would shrink childCount and shift the indexes. Children without the "Near" tag stay on the
    /// section.
    /// </summary>
    public void EraseSection(Transform section)
    {
        List<Transform> nearChildren = new List<Transform>();
        int chCount = section.childCount;
        for (int i = 0; i < chCount; i++)
        {
            if (section.GetChild(i).CompareTag("Near"))
            {
                nearChildren.Add(section.GetChild(i));
            }
        }

        for (int i = 0; i < nearChildren.Count; i++)
        {
            nearChildren[i].SetParent(parentBlocks);
            // Inactive blocks are what GetBlock treats as free, so this returns them to the pool.
            nearChildren[i].gameObject.SetActive(false);
        }
    }
    #endregion

    void Update ()
    {
		
	}
}
