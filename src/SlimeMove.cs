/*
 * Wanders an object at random. The Start coroutine repeatedly picks a heading that points away
 * from any nearby floor edge, blends the movement vector from the old heading to the new one over
 * several frames, then pauses 0.5-2 s. Update moves the object by that vector.
 */
using System.Collections;
using UnityEngine;

public class SlimeMove : MonoBehaviour
{
    Vector3 direction;
    public Vector2 floorRange;
    Transform trans;

    IEnumerator Start()
    {

        trans = transform;
        var Vec1 = Vector3.zero;
        var Vec2 = Vector3.zero;
        while(true){

            Vector2 RandomRange = WallDodge(trans.position);

            float randomAngle = Random.Range(RandomRange.x, RandomRange.y)*Mathf.Deg2Rad;
            Vec2 = new Vector3(Mathf.Cos(randomAngle), Mathf.Sin(randomAngle));
            // The int overload gives 1 or 2, so the blend takes 100 or 50 frames; the speed is at
            // most half a unit per second, since at n = 0 direction is Vec1 * 100 / 200.
            float ChangeSpeed = Random.Range(1,3);
            for (float n=0; n<100; n+=ChangeSpeed){
                direction = (Vec1*(100-n) + Vec2*n)/200;
                yield return null;
            }
            yield return new WaitForSeconds(Random.Range(0.5f,2));
            Vec1 = Vec2;
        }
    }

    void Update()
    {
        trans.position += direction*Time.deltaTime;
    }

    /// <summary>
    /// Near an edge (within 2 of ±floorRange) the allowed angle range narrows to headings pointing
    /// inward; near both the top and the right, 90..270 and 180..360 combine to 180..270.
    /// </summary>
    Vector2 WallDodge(Vector2 posi)
    {
        Vector2 Row = new Vector2(0, 360);
        Vector2 Column = new Vector2(0, 360);

        bool isRow = false;

        if(posi.x < -floorRange.x + 2){
            isRow = true;
            Row = new Vector2(270, 360+90);
        }else if (posi.x > floorRange.x - 2){
            Row = new Vector2(90, 270);
        }

        if(posi.y < -floorRange.y + 2){
            // Beside the left edge, the floor's up half starts at 360 in the wrapped range.
            Column = new Vector2(isRow ? 360 : 0, 180);
        }else if (posi.y > floorRange.y - 2){
            isRow = false;
            Column = new Vector2(180, 360);
        }

        // Left edge plus bottom edge gives max(270,360)..450, keeping the wrapped range that min()
        // would cut to 180.
        if (isRow){
            return new Vector2(Mathf.Max(Row.x, Column.x), Row.y);
        }

        return new Vector2(Mathf.Max(Row.x, Column.x), Mathf.Min(Row.y,Column.y));
    }
}
