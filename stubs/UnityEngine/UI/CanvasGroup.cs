// Stand-in for Unity's CanvasGroup: state only (Engine.VisibleTexts reads the group alpha).
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool blocksRaycasts { get; set; } = true;
    }
}
