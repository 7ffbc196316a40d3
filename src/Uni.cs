/*
 * Moves an enemy toward the player in equal hops and, after the last hop, fires rings of bullets.
 * StartMove fixes the hop count and the per-hop step. LateUpdate places the body from time and the
 * number of completed hops. OnEndMoveAnime counts hops down and then calls
 * NormalEnemyAttack.Attack, which calls EAttack.
 */
using UnityEngine;
using System.Collections;

public class Uni : MonoBehaviour, IEnemyAction
{
    int BulletIndex = 9;
    Animator animator;
    Enemy enemy;
    NormalEnemyAttack NEA;
    Transform playerPosi;
    public float time;
    public bool PlayingAnime;
    Vector2 StartPosi;
    Vector2 TargetPosi;
    Vector2 distancePerJump;
    int JumpNum;
    int RemaindJumpNum;
    PoolParent PP;
    Transform trans;

    private void Start()
    {
        NEA = GetComponent<NormalEnemyAttack>();
        enemy = GetComponent<Enemy>();
        // EE is set after Instantiate, so the pool and the player are looked up here.
        PP = enemy.EE.GetComponent<PoolParent>();
        trans = transform;
        animator = GetComponent<Animator>();
        playerPosi = enemy.EE.PM.transform;
    }

    private void LateUpdate()
    {
        if (PlayingAnime)
        {
            // The -3 × time × (time - 1) term is zero at time 0 and 1 and peaks at 0.75 at time
            // 0.5, giving one arc per hop.
            trans.position = (Vector3)StartPosi + (Vector3)distancePerJump * (time + JumpNum - RemaindJumpNum) + new Vector3(0, -time * (time - 1)) * 3;
            trans.rotation = Quaternion.Euler(0, 0, 180 * time);
        }
    }

    public void StartMove()
    {
        StartPosi = trans.position;
        TargetPosi = playerPosi.position;
        var V2 = TargetPosi - StartPosi;
        // One hop per 3 units, truncated and clamped to 1–10; for example, 10 units gives 3 hops
        // of about 3.33.
        JumpNum = (int)(V2.magnitude / 3);
        JumpNum = Mathf.Clamp(JumpNum, 1, 10);
        Debug.Log(JumpNum);
        RemaindJumpNum = JumpNum;
        distancePerJump = (TargetPosi - StartPosi) / JumpNum;
        Debug.Log("DirectionMag_" + V2.magnitude + "  JumpNum_" + JumpNum + "  distance/Jump_" + distancePerJump);
        animator.SetBool("Move", true);
    }

    public void OnEndMoveAnime()
    {
        RemaindJumpNum--;
        if (RemaindJumpNum == 0)
        {
            animator.SetBool("Move", false);
            PlayingAnime = false;
            NEA.Attack();
        }
    }

    public void EAttack()
    {
        StartCoroutine("Attack");
    }

    public void EOnDamanged()
    {

    }

    IEnumerator Attack()
    {
        for (int n = 0; n < 5; n++)
        {
            for (int m = 0; m < 16; m++)
            {
                // 16 bullets 22.5° apart cover a full circle; each of the 5 rings is turned a
                // further 7° and fired 0.2 s after the last.
                PP.ReturnObj(trans.position, Quaternion.Euler(0, 0, n * 7 + m * 22.5f), 0, BulletIndex);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }
}
