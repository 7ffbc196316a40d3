using UnityEngine;

/// <summary>
/// Sets the SpriteRenderer's sprite every LateUpdate from a table: firstIndex picks a
/// DirectionSprites set and secondIndex picks a sprite within it. The Change methods only set these
/// indices, either directly, from an angle in 45-degree steps, or from the z rotation of the
/// transform given to SetRotationReferenceTransform. That transform must be set before ChangeSprite
/// runs while changeFirstIndex is true.
/// </summary>
public class DirectionSprite : MonoBehaviour {

    [SerializeField]
    DirectionSprites[] sprites;
    SpriteRenderer SR;
    Transform referenceTransform;

    [SerializeField]
    int firstIndex;
    [SerializeField]
    int secondIndex;

    public bool changeFirstIndex = true;

    void Awake()
    {
        SR = GetComponent<SpriteRenderer>();
    }

	void LateUpdate () {
        if (secondIndex >= sprites[firstIndex].sprites.Count)
            Debug.Log(firstIndex + "//" + secondIndex);

        SR.sprite = sprites[firstIndex].sprites[secondIndex];
	}

    /// <summary>
    /// 役割はトレースプロジェクタイル用のメソッド
    /// </summary>
    public void ChangeSprite(int _secondIndex)
    {
        secondIndex = _secondIndex;
        if (changeFirstIndex)
            firstIndex = ReturnFirstIndex();
    }

    public void ChangeFirstIndexAndSprite(int _firstIndex, int _secondIndex)
    {
        firstIndex = _firstIndex;
        secondIndex = _secondIndex;
    }

    public void ChangeSpriteByAngle(float angle, int _secondIndex)
    {
        // Each set covers 45 degrees: an angle of 100 gives (int)2.22 = 2.
        firstIndex = (int)(angle / 45f);
        secondIndex = _secondIndex;
    }

    public void SetRotationReferenceTransform(Transform transform)
    {
        referenceTransform = transform;
    }

    int ReturnFirstIndex()
    {
        float angle = referenceTransform.rotation.eulerAngles.z;
        // Negative angles are shifted by 360 first; 200 degrees gives set 4.
        return (int)((angle < 0f ? 360f + angle : angle) / 45f);
    }
}
