// Stand-in for Unity UI's graphics (UIBehaviour, Graphic, MaskableGraphic, Image, Text): state only, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;
        private Color m_Color = Color.white;
        private Material m_Material;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        // The assigned material, else the shared default UI material.
        public virtual Material material
        {
            get => m_Material ? m_Material : s_DefaultMaterial ? s_DefaultMaterial : s_DefaultMaterial = new Material((Shader)null) { name = "Default UI Material" };
            set => m_Material = value;
        }

        /// <summary>
        /// This stub returns the material unchanged; Unity lets mask and other material-modifier
        /// components on the object replace it.
        /// </summary>
        public virtual Material materialForRendering => material;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }
}
