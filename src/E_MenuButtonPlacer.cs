/*
 * Places one button in a five-column grid by its CurrentIndex. A button whose index is past the
 * shown count is parked off to the side instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class E_MenuButtonPlacer : MonoBehaviour {
    int CurrentIndex;
    RectTransform RT;
    Button button;

    [SerializeField]
    bool isRemover;

    void Awake() {
        RT = GetComponent<RectTransform>();
        button = GetComponent<Button>();
    }

    public void SetCurrentIndex(int n)
    {
        CurrentIndex = n;
        Place();
    }

	public void Place() {
        bool isShown;
        if(isRemover)
            isShown = CurrentIndex < SaveData.gameData.ESlotOpened + 5;
        else
            isShown = CurrentIndex < 10;
        if (isShown) {
            // Columns sit 142 apart around x = 0 and rows step down 142 from y = -71; index 7
            // lands at (0, -213).
            float x = (CurrentIndex % 5 - 2) * 142;
            float y = CurrentIndex / 5 * -142 - 71;
            RT.localPosition = new Vector3(x, y, 0f);
        } else
            RT.localPosition = new Vector3(1000f, 0f, 0f);
    }

    public void ChangeOrder(int n)
    {
        CurrentIndex += n;
        Place();
    }

    /// <summary>
    /// Only toggles interactable; the GameObject stays active.
    /// </summary>
    public void SetActive(bool enabled)
    {
        button.interactable = enabled;
    }
}
