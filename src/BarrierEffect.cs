/*
 * Passes the player's position, rescaled, to this object's material as _PlayerPosi while the
 * player is on this barrier's side of y = 0.
 */
using UnityEngine;

public class BarrierEffect : MonoBehaviour
{
    Transform player;
    Material mat;

    [SerializeField]
    bool isUpper;
    float mag = 1f;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        mat = GetComponent<Renderer>().material;
        if(!isUpper){
            // mag -1 makes the lower barrier test y below zero and mirror y in the mapping.
            mag = -1;
        }
    }

    void Update()
    {
        if(player.position.y*mag > 0){
            Vector2 playerPosi = new Vector2(player.position.x/(-8.76623f)-0.77f, (6-mag*player.position.y)/(8f));
            mat.SetVector("_PlayerPosi", playerPosi);
        }
    }
}
