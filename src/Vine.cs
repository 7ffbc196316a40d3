/*
 * Animates a vine or laser segment whose sprite width and box collider grow along x, hold, then
 * shrink. BulletOption drives it, called by the owning laser object rather than by Update. Awake
 * starts it inactive, OnEnable resets the clock to 0.1 s, and at the end it calls LP.OnEndAttack
 * and deactivates itself.
 */
using UnityEngine;

public class Vine : MonoBehaviour, IBulletOption
{
    SpriteRenderer SR;
    BoxCollider2D BC2;
    float time = 0.1f;
    public float ExtendMag = 20;
    public float ExtendTime = 1;
    public float StayTime  = 0.5f;
    public float ColliderY = 0.65f;
    public float OffsetY = 0.04f;
    Transform trans;

    public bool isLaser;

    LaserParent LP;

    void Awake()
    {
        LP = transform.root.GetComponent<LaserParent>();
        SR = GetComponent<SpriteRenderer>();
        BC2 = GetComponent<BoxCollider2D>();

        gameObject.SetActive(false);
    }

    public void BulletOption()//レーザー君に呼び出してもらいます
    {

        if (!enabled || !gameObject.activeSelf)
        {
            return;
        }

        time += Time.deltaTime;
        float size = 0;

        // With the defaults (ExtendMag 20, ExtendTime 1, StayTime 0.5) the length grows to 20 by 1
        // s, holds at ExtendMag until 1.5 s, and shrinks back to 0 at 2.5 s.
        if (time < ExtendTime)
        {
            size = time * ExtendMag;
        }
        else if (time < ExtendTime + StayTime)
        {
            // In laser mode the length keeps growing while its y scale and the child's scale fall
            // by the time spent in this phase; once the y scale reaches 0 the end is reported
            // through the parent's LaserParent.
            if (isLaser){//長さ固定してのくねくね
                size = time * ExtendMag;
                trans.localScale = new Vector3(1,1-(time-ExtendTime),0);
                trans.GetChild(0).localScale = Vector3.one*(1-(time-ExtendTime));
                SR.size = new Vector2(size, 0.8125f);
                BC2.size = new Vector2(size, ColliderY);
                BC2.offset = new Vector2(-size/2, OffsetY);

                if (trans.localScale.y <= 0){
                    transform.parent.GetComponent<LaserParent>().OnEndAttack();
                }
                return;
            }else{
                size = ExtendMag;
            }
        }
        else if (time < ExtendTime * 2 + StayTime)
        {
            size = ( ExtendTime * 2 + StayTime - time) * ExtendMag;
        }

        if ( time > ExtendTime * 2 + StayTime)
        {
            LP.OnEndAttack();
            this.gameObject.SetActive(false);
        }

        SR.size = new Vector2(size, 0.8125f);
        BC2.size = new Vector2(size, ColliderY);
        // The offset of -size/2 keeps one end of the collider at the pivot, so it grows towards
        // negative x.
        BC2.offset = new Vector2(-size/2, OffsetY);
    }

    private void OnEnable()
    {
        trans = transform;
        time = 0.1f;
        if (isLaser){
            trans.localScale = Vector3.one;
            if(trans.childCount>0){
            trans.GetChild(0).localScale = Vector3.one;
            }
        }
    }
}
