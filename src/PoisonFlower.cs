/*
 * Fires vine bullets on attack and a fog bullet when hit, using bullet indexes looked up for this
 * enemy's floor slot. On destroy it deactivates any of those bullets it still holds.
 */
using UnityEngine;

public class PoisonFlower : MonoBehaviour, IEnemyAction
{
    private PoolParent PP;
    private int vineIndex;
    private int fogIndex;
    private GameObject[] ActiveBullets;
    void Start()
    {
        //自分のindexを保存
        PP = GameObject.FindGameObjectWithTag("EnemyEmitter").GetComponent<PoolParent>();
        int index = GetComponent<Enemy>().IndexInFloor;

        EnemyBulletPool enemyBulletPool = PP.GetComponent<EnemyBulletPool>();

        vineIndex = enemyBulletPool.ReturnEnemyBulletIndex(index, 0);
        fogIndex = enemyBulletPool.ReturnEnemyBulletIndex(index, 1);

        ActiveBullets = new GameObject[5];
    }

    public void EAttack()
    {
        int startAngle = Random.Range(0, 360);
        for (int i = 0; i < 2; i++)
        {
            Quaternion q = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
            // Two vines at random angles, spawned 0.42 units above the flower.
            ActiveBullets[i] = PP.ReturnObj(transform.position - new Vector3(0, -0.42f, 0), q, vineIndex, 3);
        }
    }

    public void EOnDamanged()
    {
        // Each hit replaces the stored fog, so OnDestroy deactivates only the latest one.
        ActiveBullets[4] = PP.ReturnObj(transform.position, transform.rotation, fogIndex, 4);
    }

    private void OnDestroy()
    {
        foreach (GameObject go in ActiveBullets)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }
    }
}
