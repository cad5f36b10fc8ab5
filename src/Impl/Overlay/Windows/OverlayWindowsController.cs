using System.Linq;
using Classes.Core;
using UnityEngine;

namespace Classes.Impl.Overlay.Windows
{
    /// <summary>
    /// Shows the window of a type among its children, inactive ones included; one at a time.
    /// Windows open the same way from every source.
    /// </summary>
    public class OverlayWindowsController : SingletonBehaviour<OverlayWindowsController>
    {
        public void ShowWindow(OverlayWindowType type, OverlayWindowTranslationSource source)
        {
            var windows = GetComponentsInChildren<OverlayWindowBase>(true);
            var window = windows.FirstOrDefault(w => w.Type == type);

            if (window == null)
            {
                Debug.LogWarning("ShowWindow(): " + type + " not found");
                return;
            }

            foreach (var w in windows)
            {
                w.gameObject.SetActive(w == window);
            }

            window.OnShow();
        }
    }
}
