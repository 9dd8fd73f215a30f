using UnityEngine;

namespace Solvira.Device.Tracker
{
    /// <summary>
    /// Follows the connected tracker at this place among the connected ones: TrackerManager
    /// parents it to that tracker's representation, or hides it in the container.
    /// </summary>
    public class Tracker : MonoBehaviour
    {
        public uint index;
    }
}
