// Stand-in for the iOSHapticFeedback plug-in (a device's taptic engine): it prints each feedback it is asked for.
using UnityEngine;

public class iOSHapticFeedback : MonoBehaviour
{
    public enum iOSFeedbackType
    {
        SelectionChange,
        ImpactMedium,
        ImpactHeavy
    }

    private static iOSHapticFeedback instance;

    /// <summary>The one in the scene, or a new one on its own object.</summary>
    public static iOSHapticFeedback Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<iOSHapticFeedback>();
            }

            if (instance == null)
            {
                instance = new GameObject("iOSHapticFeedback").AddComponent<iOSHapticFeedback>();
            }

            return instance;
        }
    }

    public void Trigger(iOSFeedbackType type)
    {
        Debug.Log("[haptics] " + type);
    }
}
