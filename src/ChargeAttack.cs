/*
 * Tracks how far the player has spun to build up charge levels, and shows the progress on a shared
 * material. ChangeRotatedAngle adds up degrees and raises the level once per full 360°, up to
 * maxChargeLevel. ResetRotatedAngle copies the level into lastChargeLevel for the dash to read,
 * then clears the spin state.
 */
using UnityEngine;

public class ChargeAttack : MonoBehaviour
{
    [SerializeField] private AudioClip clip;

    private int maxChargeLevel = 3;
    public int lastChargeLevel;
    private int currentChargeLevel;
    private float rotatedAngle;

    [SerializeField] private Material mat;
    private int chargeAmount = Shader.PropertyToID("_ChargeAmount");

    [SerializeField] private Color[] chargeColors;

    private void Awake()
    {
        mat.SetFloat(chargeAmount, 0);
        SetChargeCircleColor(0);
    }


    public void ChangeRotatedAngle(float value)
    {
        // At the max level, further spinning is ignored and the shown charge amount stays at its
        // last value.
        if (currentChargeLevel >= maxChargeLevel) return;

        rotatedAngle += value;
        var chargeRate = rotatedAngle / 360;

        // The level rises at most once per call; e.g. rotatedAngle 370 gives chargeRate 1.03, so
        // level 0 becomes 1.
        if (currentChargeLevel < (int)chargeRate)
        {
            currentChargeLevel++;
            SetChargeCircleColor(currentChargeLevel);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clip);
        }

        mat.SetFloat(chargeAmount, chargeRate);
    }

    /// <summary>
    /// chargeColors needs at least maxChargeLevel + 2 entries, because index level + 1 is read.
    /// </summary>
    private void SetChargeCircleColor(int chargeLevel)
    {
        mat.SetColor("_Circle2", chargeColors[chargeLevel]);
        mat.SetColor("_Circle1", chargeColors[chargeLevel + 1]);
    }

    public void ResetRotatedAngle()
    {
        // lastChargeLevel is saved before clearing because PlayerMove reads it right after calling
        // this reset.
        lastChargeLevel = currentChargeLevel;
        rotatedAngle = 0;
        currentChargeLevel = 0;
        mat.SetFloat("_ChargeAmount", 0);
        SetChargeCircleColor(0);
    }
}
