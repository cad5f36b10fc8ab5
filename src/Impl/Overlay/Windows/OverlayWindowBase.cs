using UnityEngine;
using UnityEngine.UI;

namespace Classes.Impl.Overlay.Windows
{
    /// <summary>
    /// A full-screen window over the game, shown by OverlayWindowsController and hidden by Close.
    /// </summary>
    public abstract class OverlayWindowBase : MonoBehaviour
    {
        public abstract OverlayWindowType Type { get; }

        public virtual string Title => string.Empty;

        public Text TitleLabel;

        /// <summary>
        /// Called after the window became active; overrides set up their content and call this.
        /// </summary>
        public virtual void OnShow()
        {
            if (TitleLabel != null)
            {
                TitleLabel.text = Title;
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
