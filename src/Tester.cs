/*
 * Shows the current vSyncCount in a UI text, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tester : MonoBehaviour
{
    [SerializeField] Text text;

    private void Update()
    {
        text.text = QualitySettings.vSyncCount.ToString();
    }
}
