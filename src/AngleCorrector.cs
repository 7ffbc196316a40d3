/*
 * Steers a launch direction toward walls on layer 8. CheckAngle casts a 10-unit ray along the
 * object's facing; if it misses, it asks CorrectAngle to try offsets on both sides. CorrectAngle
 * casts the two offset rays and picks one that hits, then rotates the transform to match it and
 * returns that direction. When neither ray hits it returns a zero vector, which CheckAngle reads
 * as "no correction" before falling back to the uncorrected direction.
 */
using UnityEngine;

public class AngleCorrector : MonoBehaviour
{
    private Ray2D ray;


    public Vector2 CheckAngle()
    {
        // The +90 turns the z rotation into the world angle of the local up axis; e.g. z = 0 gives
        // 90°, direction (0, 1).
        var angle = transform.rotation.eulerAngles.z + 90;
        float radian = angle * Mathf.Deg2Rad;

        Vector2 direction = new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
        ray = new Ray2D(transform.root.position, direction);

        // The mask 1 << 8 limits the cast to layer 8; a hit straight ahead means no correction is
        // needed.
        var hit_wall = Physics2D.Raycast(ray.origin, ray.direction, 10, 1 << 8);
        if (hit_wall.collider)
        {
            return direction;
        }

        // Tries an offset of 2.5° and then 5° (i = 1, 2); the first pair where either ray hits
        // wins.
        for(int i = 1; i < 3; i++)
        {
            var result = CorrectAngle(angle, 2.5f * i, direction);
            // A squared length of 0 is CorrectAngle's signal that neither offset ray hit.
            if (result.sqrMagnitude > 0) return result;

            result = CorrectAngle(angle, 5, direction);
        }

        
        return direction;
    }

    public Vector2 CorrectAngle(float angle, float angleDifference, Vector2 direction)
    {
        Vector3 position = transform.root.position;

        Ray2D[] ray = new Ray2D[2];
        RaycastHit2D[] hit_wall = new RaycastHit2D[2];
        for (int i = 0; i < 2; i++)
        {
            // Pow(-1, i) gives +angleDifference for i = 0 and -angleDifference for i = 1; e.g.
            // angle 90 with difference 2.5 tests 92.5° and 87.5°.
            var correctedAngle = (angle + angleDifference * Mathf.Pow(-1, i)) * Mathf.Deg2Rad;
            Vector2 correctedDirection = new Vector2(Mathf.Cos(correctedAngle), Mathf.Sin(correctedAngle));
            ray[i] = new Ray2D(transform.root.position, correctedDirection);
            hit_wall[i] = Physics2D.Raycast(ray[i].origin, ray[i].direction, 10, 1 << 8);
        }

        // When both rays hit, the winner is the ray whose hit collider's center lies more along
        // the original direction, judged by the larger dot product.
        if(hit_wall[0].collider && hit_wall[1].collider)
        {
            var dotCheck = new float[2];
            for (int i = 0; i < 2; i++)
            {
                var wallPos = hit_wall[i].collider.transform.position -position;
                dotCheck[i] = Vector2.Dot(direction, wallPos.normalized);
            }
            

            if (dotCheck[0] > dotCheck[1])
            {
                // Subtracting 90 undoes the +90 added in CheckAngle, so the stored z rotation
                // matches the chosen ray.
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle + angleDifference - 90));
                return ray[0].direction;
            }
            else
            {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle - angleDifference - 90));
                return ray[1].direction;
            }
        }
        else
        {
            // Only one ray hit here; index 0 (the +offset side) is checked first.
            for (int i = 0; i < 2; i++)
            {
                if (hit_wall[i].collider)
                {
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle + angleDifference * Mathf.Pow(-1, i) - 90));
                    return ray[i].direction;
                }
            }
        }

        return Vector2.zero;
    }
}
