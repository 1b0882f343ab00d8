// Stand-in for NGUI's event camera: its static touch events, which the device (or a test) raises.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VoidDelegate(GameObject go);

    public static BoolDelegate onPress;
    public static VoidDelegate onDragStart;
    public static VoidDelegate onDragEnd;
}
