/*
 * Fires one pooled bullet toward the player on each attack and plays the enemy's first clip;
 * taking damage does nothing.
 */
using UnityEngine;

public class Slime : MonoBehaviour,IEnemyAction
{
    GameObject player;
    PoolParent PP;
    int poolIndex;
    Enemy enemy;
    public int BulletIndex;
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        PP = GameObject.FindGameObjectWithTag("EnemyEmitter").GetComponent<PoolParent>();
        enemy = GetComponent<Enemy>();
        poolIndex = PP.GetComponent<EnemyBulletPool>().ReturnEnemyBulletIndex(enemy.IndexInFloor,0);
    }

    public void EAttack()
    {
        // プレイヤーキャラと敵キャラの行列の差を求める
        Vector3 vector3 = transform.position - player.transform.position;
        //（自分）から見てプレイヤーがある方向を求める
        float angle = Mathf.Atan2(vector3.y, vector3.x) * Mathf.Rad2Deg + 90;
        // 自分を基準にプレイヤーがある方向をベクトルで求める
        Quaternion quaternion = Quaternion.Euler(0, 0, angle);

        // The vector points from the player to the slime, and adding 90 to its angle gives the
        // same result as subtracting 90 from the reverse, so the bullet's local up faces the
        // player; a player straight to the right gives 270 degrees.
        PP.ReturnObj(transform.position, quaternion, poolIndex, BulletIndex);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(Resources.Load<EnemyData>("EnemyData").EnemyList[enemy.index].clips[0]);
    }

    public void EOnDamanged()
    {
    }
}
