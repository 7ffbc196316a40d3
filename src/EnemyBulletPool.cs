/*
 * Maps each enemy's bullet slots to indices in a PoolParent pool. Start pre-builds 10 of pool 0,
 * the shared basic bullet. ResetEnemyBulletPool rebuilds the map for a list of enemies and resizes
 * the pool, and ReturnEnemyBulletIndex reads the map afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyBulletPool : MonoBehaviour {
    /// <summary>
    /// 現在のレイヤーのGOを格納
    /// ベーシック弾のindexは必ず0にする
    /// </summary>
    public GameObject enemyBasicBullet;
    PoolParent PP;

    int indexesCount;
    public List<int[]> bulletsIndexes;

    void Awake() {
        PP = GetComponent<PoolParent>();
    }

    void Start() {
        //ベーシック弾の分
        PP.InitialInstantiate(0,10);
    }

    /// <summary>
    /// データベースとStageSetterからデータを引っ張ってくる
    /// </summary>
    public void ResetEnemyBulletPool(List<EnemyDatas> enemyDatas) {
        bulletsIndexes = new List<int[]>();

        //基本弾を格納する要素をPoolParentに格納しているリストに加えたところからスタート
        indexesCount = 1;

        //InstantiateParentのresizePoolに格納する配列
        List<GameObject> list = new List<GameObject>();
        //これが入ってないとバレットの変な体系が構築される
        list.Add(null);

        for(int i = 0; i < enemyDatas.Count ; i++) {
            bulletsIndexes.Add(new int[enemyDatas[i].bulletIndexes.Length]);

            for (int j = 0; j < bulletsIndexes[i].Length; j++) {

                EnemyBullet bullet = Resources.Load<EnemyBulletData>("EnemyBulletData").Bullets[enemyDatas[i].bulletIndexes[j]];

                //ベーシックバレット以外のバレットに対しては固有のindexを持たせる
                //ベーシックバレットは共通の[0]を持っているindex
                if (!bullet.isBasicBullet) {
                    // A non-basic bullet gets the next index even when another enemy uses the same
                    // one. Enemies [basic, X] and [Y] map to [0,1] and [2], with list [null, X,
                    // Y].
                    bulletsIndexes[i][j] = indexesCount;
                    indexesCount++;

                    GameObject bulletObj =  bullet.bulletObj;
                    list.Add(bulletObj);

                }
                else
                {
                    bulletsIndexes[i][j] = 0;
                }
            }
        }
        PP.ResizePool(list);
    }

    public int ReturnEnemyBulletIndex(int FloorIndex,int bulletIndex) {
        // The first argument is a position in the list last given to ResetEnemyBulletPool.
        return bulletsIndexes[FloorIndex][bulletIndex];
    }
}
