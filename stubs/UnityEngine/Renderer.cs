// Stand-in for UnityEngine.Renderer (Unity engine): on/off switch and the renderer's own material.
namespace UnityEngine
{
    public class Renderer : Component
    {
        /// <summary>The shared material asset (inspector content: the host sets it with Engine.SetField).</summary>
        Material m_Material;

        public bool enabled { get; set; } = true;

        /// <summary>The renderer's own copy of its material, made on first use as in Unity; null without a material.</summary>
        public Material material
        {
            get
            {
                if (m_Material != null && m_Material.owner != this)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)", owner = this };
                }
                return m_Material;
            }
        }
    }
}
