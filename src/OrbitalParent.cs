/*
 * Attaches to the Player-tagged object and spawns Amount pooled bullets as children, 1.5 units
 * from the center. The parent spins at 180° per second. When the root Rigidbody2D's velocity is
 * zero, every child BulletMove is released with speed 15. The parent destroys itself once it has
 * no children left.
 */
using UnityEngine;

public class OrbitalParent : MonoBehaviour
{
    private SkillParentCatcher SPC;
    private float time;
    private Rigidbody2D RB2;
    private void Start()
    {
        SPC = GetComponent<SkillParentCatcher>();
        transform.SetParent(GameObject.FindGameObjectWithTag("Player").transform);
        transform.localPosition = Vector2.zero;
        RB2 = transform.root.GetComponent<Rigidbody2D>();

        for (int i = 0; i < SPC.Amount; i++)
        {
            
            // Each bullet is placed at world +y while the parent sits at this angle, so its local
            // offset is rotated by -angle. Together the children end up evenly spaced around the
            // parent.
            var angle = 360 / SPC.Amount * i;
            transform.rotation = Quaternion.Euler(0, 0, angle);
            SPC.PP.ReturnObj(transform.position + new Vector3(0,1.5f,0), Quaternion.Euler(Vector3.zero), SPC.EquipIndex).transform.SetParent(transform);
        }
    }

    private void Update()
    {
        // time accumulates degrees rather than seconds, at 180 per second.
        time += Time.deltaTime * 180;
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, time));

        if (RB2.velocity == Vector2.zero)
        {
            foreach(BulletMove b in transform.GetComponentsInChildren<BulletMove>())
            {
                
                b.gameObject.transform.SetParent(null);
                b.speed = 15;
            }
        }

        if (transform.childCount <= 0) Destroy(gameObject);

    }
}
