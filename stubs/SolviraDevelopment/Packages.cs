// Stand-in for the maker's platform and menu packages: the platform manager's switch, the user's
// baselines and the menu's software version, as the project calls them.
using UnityEngine;

namespace SolviraDevelopment.PlatformPackage.StaticVR
{
    public class StaticVR_Manager : MonoBehaviour
    {
        public static StaticVR_Manager instance;
        public bool activated;

        void Awake()
        {
            instance = this;
        }
    }

    public class StaticVR_UserSettings
    {
        public TickInformation leftBaseline;
        public TickInformation rightBaseline;
    }

    /// <summary>
    /// One reading of the platform's four load cells.
    /// </summary>
    public class TickInformation
    {
        public float value_FrontLeft;
        public float value_FrontRight;
        public float value_RearLeft;
        public float value_RearRight;

        public TickInformation(float frontLeft, float frontRight, float rearLeft, float rearRight)
        {
            value_FrontLeft = frontLeft;
            value_FrontRight = frontRight;
            value_RearLeft = rearLeft;
            value_RearRight = rearRight;
        }
    }
}

namespace SolviraDevelopment.Menu
{
    public class MainMenu : MonoBehaviour
    {
        public string softwareVersion;
    }
}
