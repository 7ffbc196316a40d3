/*
 * Builds each floor's enemy roster from stage resources, spawns the enemies and counts kills until
 * the floor is cleared. OnStageStart must run first: it destroys the previous floor's enemies and
 * fills enemyDatas, MinHP and coinAmount, which CreateEnemy, ReturnMaxHP and OnEnemyKilled all
 * read. Each spawned Enemy gets this manager as EE, and its scripts later reach the bullet pool
 * and the player through it. OnEnemyKilled counts EnemyAmount down, rolls skill drops and, at
 * zero, sets StageManager.timeScale to 0 and activates the warp point.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    [SerializeField] private List<Vector2> enemyIndexes;
    private List<EnemyDatas> enemyDatas;
    public List<GameObject> enemies { get; private set; }
    public Vector2 range;
    public int EnemyAmount;

    EnemyBulletPool EP;

    [SerializeField] private GameObject SkillItem;
    [SerializeField] private DestroyedBonusText DBT;
    [SerializeField] private PlayerTime player;
    [SerializeField] private WarpPoint WP;
    public PlayerMove PM;
    [SerializeField] private EquipmentManager EM;
    [SerializeField] private StageManager SM;
    [SerializeField] private CoinPool CP;

    float SkillDropRate;

    [SerializeField] AudioClip[] clips;

    private void Awake()
    {
        EP = GetComponent<EnemyBulletPool>();
        SkillItem.GetComponent<CatchPlayer>().player = player.gameObject;
    }
    int MinHP;
    int coinAmount;

    public void OnStageStart()
    {
        var EnemyData = Resources.Load<SummonEnemyDatas>(StageSetter.StageNames[StageSetter.StageNumber])
                         .enemyList[StageManager.FloorNumber - 1];
        enemyIndexes = new List<Vector2>(EnemyData.data);
        EnemyAmount = EnemyData.EnemyAmount;
        int[] fulldata = new int[enemyIndexes.Count];
        SkillDropRate = 1f;

        if (enemies != null)
        {
            foreach (var DeleteEnemy in enemies)
            {
                Destroy(DeleteEnemy);
            }
        }

        enemyDatas = new List<EnemyDatas>();
        // enemyIndexes arrives with x as an index into the global EnemyData list. The loop copies
        // that index into fulldata, loads the matching EnemyDatas at position n and rewrites x to
        // n, keeping y. For example, stage data (7, a), (3, b) becomes fulldata {7, 3} and
        // enemyIndexes (0, a), (1, b).
        for (int n = 0; n < enemyIndexes.Count; n++)
        {
            enemyDatas.Add(Resources.Load<EnemyData>("EnemyData").EnemyList[(int)enemyIndexes[n].x]);
            fulldata[n] = (int)enemyIndexes[n].x;
            enemyIndexes[n] = new Vector2(n, enemyIndexes[n].y);
        }

        enemies = new List<GameObject>();
        var DD = Resources.Load<D_DungeonData>("D_DungeonData").Sheet1[StageSetter.FloorStrengthIndex];
        MinHP = DD.EnemyMinHP;
        coinAmount = DD.coinPerEnemy;

        for (int n = 0; n < EnemyAmount; n++)
        {
            // PRandom receives the rewritten list. Its result is a local index into enemyDatas
            // and, through fulldata, gives the global EnemyData index.
            int rendomNum = ProbabilityRandom.PRandom(enemyIndexes);
            GameObject enemy = CreateEnemy(rendomNum, fulldata[rendomNum], MinHP);
            enemies.Add(enemy);
        }
        // Runs only after enemyDatas is complete, because the bullet pool is reset from it.
        EP.ResetEnemyBulletPool(enemyDatas);
    }

    GameObject CreateEnemy(int enemyDatasIndex, int enemyIndex, int EnemyMinHP)
    {
        // Random.Range(0, 2) on ints yields 0 or 1, so the factor is -1 or +1. Each coordinate
        // lands 2 to range - 2 units from the centre on a random side; for example, range.x = 10
        // gives |x| in [2, 8].
        float PositionX = Random.Range(2f, range.x - 2) * (-1 + Random.Range(0, 2) * 2);
        float PositionY = Random.Range(2f, range.y - 2) * (-1 + Random.Range(0, 2) * 2);
        Vector2 InstantiatePosition = new Vector2(PositionX, PositionY);
        GameObject obj = Instantiate(enemyDatas[enemyDatasIndex].obj, InstantiatePosition, Quaternion.Euler(Vector3.zero));
        Enemy enemy = obj.GetComponent<Enemy>();
        enemy.EE = this;
        enemy.index = enemyIndex;
        // Objects tagged Boss skip the stat setup below and keep their prefab values.
        if (obj.tag != "Boss")
        {
            obj.GetComponent<NormalEnemyAttack>().EnemyIndex = enemyIndex;
            enemy.IndexInFloor = ReturnIndexInFloor(enemyDatasIndex);
            EnemyDatas ED = enemyDatas[enemyDatasIndex];
            // The product is truncated; for example, HP_Mag 1.5 with EnemyMinHP 100 gives 150.
            // ReturnMaxHP uses the same formula, so start HP and max HP match.
            enemy.CurrentHp = (int)(ED.HP_Mag * EnemyMinHP);
            enemy.coin = ED.coin;
            enemy.EXP = ED.exp;
            ED.elementMags.CopyTo(enemy.elementMags, 0);
            enemy.canKnockBack = ED.canKnockback;
        }
        return obj;
    }

    /// <summary>
    /// OnStageStart sets every x to its own list position, so this returns the argument when it is
    /// a valid position and -1 otherwise.
    /// </summary>
    int ReturnIndexInFloor(int EnemyIndex)
    {
        foreach(Vector2 data in enemyIndexes)
        {
            if(data.x == EnemyIndex)
            {
                return (int)data.x;
            }
        }
        return -1;
    }

    public void OnEnemyKilled(Vector3 enemyposi)
    {
        EnemyAmount--;
        // SkillDropRate starts at 1, so the first kill on a non-zero stage always drops an item.
        // That drop resets the rate to 0.25 minus 0.05, i.e. 0.2, and each later drop lowers it by
        // another 0.05.
        if(Random.value <= SkillDropRate && StageSetter.StageNumber != 0)
        {
            if (SkillDropRate > 0.9f)
            {
                SkillDropRate = 0.25f;
            }
            SkillDropRate -= 0.05f;
            InstantiateDropSkillItem(enemyposi);
        }
        if (EnemyAmount <= 0)
        {
            StageManager.timeScale = 0f;
            
            if (StageManager.remainedFloor == 1)
            {
                SM.OnKilledAllEnemy(true);
            }
            else
            {
                DBT.OnDestroyedAllEnemies();
                player.OnDestroyedAll();
            }

            SM.OnKilledAllEnemy(false);
            EM.OnFloorCleared(true);
            WP.SetActive(true);
        }
        // Coins drop on every kill, including the last one.
        CP.DropCoin(coinAmount, enemyposi);
    }

    void InstantiateDropSkillItem(Vector3 posi)
    {
        EquipmentManager EM = GameObject.FindGameObjectWithTag("EquipmentManager").GetComponent<EquipmentManager>();

        if (Random.value < 0.7f)
        {
            ActiveSkillItemData AS = SkillCreator.RandomASID(StageSetter.FloorStrengthIndex, 3);
            EM.OnGetASkillItem(AS);
        }
        else
        {
            PassiveSkillItemData PS = SkillCreator.RandomPSID(StageSetter.FloorStrengthIndex);
            EM.OnGetPSkillItem(PS);
        }

        Instantiate(SkillItem, posi, transform.rotation);
    }

    public int ReturnMaxHP(int indexInFloor)
    {
        return (int)(enemyDatas[indexInFloor].HP_Mag * MinHP);
    }

    public void DamagedSE()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[0]);
    }

    public void ParriedSE()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[1]);
    }
}
