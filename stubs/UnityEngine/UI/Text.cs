// Stand-in for UnityEngine.UI.Text (Unity engine): the shown string and its size.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        string m_Text = "";

        /// <summary>The shown string; null is kept as "", as in Unity.</summary>
        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public int fontSize { get; set; } = 14;
    }
}
