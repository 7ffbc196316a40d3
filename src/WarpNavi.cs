/*
 * Points an arrow sprite toward WarpPoint and fades it by distance. UpdateMethod is called from
 * elsewhere rather than by Update, and Hide deactivates the arrow and restarts its fade-in.
 */
using UnityEngine;

public class WarpNavi : MonoBehaviour
{
    [SerializeField] Transform WarpPoint;
    SpriteRenderer SR;
    float colorTime;
    float colorDistance;

    Transform tf;

    private void Awake()
    {
        tf = transform;
        SR = GetComponent<SpriteRenderer>();
    }

    public void Hide()
    {
        colorTime = 0;
        gameObject.SetActive(false);
    }

    public void UpdateMethod()
    {
        if(!enabled || !gameObject.activeSelf)
        {
            return;
        }
        if(colorTime < 1)
        {
            colorTime += Time.deltaTime * 2;
            SR.color = new Color(1, 1, 1, colorTime);
        }

        Vector3 wp = tf.position - WarpPoint.position;
        // Alpha is 0 within 3 units and reaches 1 at 5 units, then is capped by the fade-in. For
        // example, 4 units gives (16 - 9) / 16, about 0.44.
        colorDistance = (wp.sqrMagnitude - 9) / 16;
        float a = colorDistance < colorTime ? colorDistance : colorTime;
        SR.color = new Color(1, 1, 1, a);
        // The angle is that of the vector from WarpPoint to this object, plus a 45 degree offset.
        float z = Mathf.Atan2(wp.y, wp.x) * Mathf.Rad2Deg + 45;
        tf.rotation = Quaternion.Euler(0, 0, z);
    }
}
