using UnityEngine;

namespace ObnoNex.DroidBay
{
    /// <summary>
    /// One memory (chapter) of the droid bay, placed in the scene: its data, and the transform its planet
    /// returns to while another memory is shown.
    /// </summary>
    public class DroidMemory : MonoBehaviour
    {
        public DroidMemoryData droidMemoryData;
    }
}
