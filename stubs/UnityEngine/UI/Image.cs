// Stand-in for UnityEngine.UI.Image (Unity engine): the shown sprite and how much of it is filled.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        float m_FillAmount = 1;

        public Sprite sprite { get; set; }

        /// <summary>The filled part, kept within 0 to 1 as in Unity.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }
}
