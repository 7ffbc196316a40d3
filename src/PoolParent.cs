/*
 * Keeps one list of pooled GameObjects per prefab in poolObj, reusing inactive copies and
 * instantiating more when none is free. When isBulletPool is set, a parallel list holds each
 * copy's BulletMove, and Update calls UpdateMethod on every one of them, active or not. ResizePool
 * rebuilds every pool above index 0 from a new prefab list, and DisActiveAllObj hides all copies
 * between stages without destroying them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public  class PoolParent:MonoBehaviour
{
    [SerializeField] bool isBulletPool;

    /// <summary>
    /// poolLists[i] holds every instance made from poolObj[i], active and inactive.
    /// </summary>
    List<GameObject>[] poolLists;
    /// <summary>
    /// Parallel to poolLists; filled only for bullet pools.
    /// </summary>
    List<BulletMove>[] BulletLists;
    

    public GameObject[] poolObj;
    public int poolAmount = 1;

    GameObject player;

    private void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");

        poolLists = new List<GameObject>[poolAmount];
        BulletLists=new List<BulletMove>[poolAmount];

        // With no prefabs set in the Inspector, the array is sized to poolAmount with empty slots
        // that ResizePool fills later.
        if(poolObj.Length==0)poolObj=new GameObject[poolAmount];

        for (int i = 0; i < poolLists.Length; i++)
        {
            poolLists[i] = new List<GameObject>();
            BulletLists[i] = new List<BulletMove>();
        }
    }

    private void Update()
    {
        foreach(List<BulletMove> list in BulletLists)
        {
            // Bullets are moved from here rather than from their own Update.
            foreach(BulletMove bm in list) bm.UpdateMethod();
        }
    }

    public void ResizePool(List<GameObject> bullets)
    {
        int amount = bullets.Count;

        // Pool 0 is kept with its objects; only the pools above it are destroyed and rebuilt.
        for (int i = 1; i < poolLists.Length; i++) ClearOnePoll(i);

        Array.Resize(ref poolLists, amount);
        Array.Resize(ref poolObj, amount);
        Array.Resize(ref BulletLists, amount);
        // Starts at 1, so bullets[0] is not read and each new pool is prewarmed with 10 hidden
        // copies.
        for (int i = 1; i < amount; i++)
        {
            poolLists[i] = new List<GameObject>();
            BulletLists[i] = new List<BulletMove>();
            poolObj[i] = bullets[i];
            InitialInstantiate(i, 10);
        }
    }

    public void InitialInstantiate(int Index, int Amount)
    {
        for (int i = 0; i < Amount; i++)
        {
            CreateNewobj(Index).SetActive(false);
        }
    }

    public void ClearOnePoll(int index)
    {
        // Destroys the instances, then swaps in fresh lists so the BulletMove list no longer
        // refers to them.
        foreach (var item in poolLists[index])
        {
            Destroy(item);
        }

        poolLists[index]=new List< GameObject>();
        BulletLists[index]=new List<BulletMove>();
    }

    public void DisActiveAllObj()
    {
        for (int i = 0; i < poolLists.Length; i++)
        {
            foreach (var item in poolLists[i])
            {
                if(item.activeSelf)item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Takes the first inactive copy in the chosen pool; objNumber -1 leaves DatabaseIndex as it
    /// is, any other value is written to the copy's BulletMove before it is shown.
    /// </summary>
    public GameObject ReturnObj(Vector3 position, Quaternion rotation, int listIndex = 0, int objNumber = -1)
    {
        foreach (GameObject item in poolLists[listIndex])
        {
            if (item.activeSelf == false)
            {
                if (objNumber == -1)
                {
                    item.transform.position = position;
                    item.transform.rotation = rotation;
                    item.SetActive(true);
                    return item;
                }
                else
                {
                    BulletMove setter = item.GetComponent<BulletMove>();
                    if (setter.DatabaseIndex != objNumber)
                    {
                        setter.DatabaseIndex = objNumber;
                    }
                    item.transform.position = position;
                    item.transform.rotation = rotation;
                    item.SetActive(true);
                    return item;
                }
            }
        }

        // No free copy was found, so the pool grows by one.
        return CreateNewobj(listIndex, objNumber, position, rotation);

    }

    GameObject CreateNewobj(int listIndex, int objNumber = -1, Vector3? position = null, Quaternion? rotation = null)
    {
        // A new object is made at the asked place, so its OnEnable already runs there.
        GameObject obj = Instantiate(poolObj[listIndex], position ?? poolObj[listIndex].transform.position, rotation ?? poolObj[listIndex].transform.rotation);
        poolLists[listIndex].Add(obj);

        if (isBulletPool)
        {
            // The new bullet's BulletMove is added here so Update starts driving it.
            BulletLists[listIndex].Add(obj.GetComponent<BulletMove>());
        }

        // Objects that chase the player get the player found in Awake.
        if (obj.GetComponent<CatchPlayer>() != null) obj.GetComponent<CatchPlayer>().player = player;

        if (objNumber >= 0) obj.GetComponent<BulletMove>().DatabaseIndex = objNumber;

        return obj;
    }
}
