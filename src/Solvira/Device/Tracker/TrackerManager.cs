using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Debug = UnityEngine.Debug;
using UnityEngine.Events;

namespace Solvira.Device.Tracker
{
    using Valve.VR;
    using UnityEngine;

    /// <summary>
    /// Keeps one tracker record per OpenVR index, plus a serial-number-to-index map, so a tracker
    /// that reconnects reuses its representation instead of getting a new one.
    /// </summary>
    public class TrackerManager : PersistentSingleton<TrackerManager>
    {
        #region Vars

        [Tooltip("The tracker prefab which will be instantiated when a new tracker is connected" +
                 "(containing for example the model of the tracker).")]
        [SerializeField] private GameObject _trackerPrefab = null;
        private static Transform _trackerContainer = null;
        public int trackersRequired;
        private float _timeSinceLastSearch;

        /// <summary>
        /// Looked up lazily and cached. It stays null when no SteamVR_PlayArea exists, and
        /// Instantiate then puts new trackers at the scene root.
        /// </summary>
        private static Transform TrackerContainer
        {
            get
            {
                if (_trackerContainer == null)
                {
                    _trackerContainer = FindObjectOfType<SteamVR_PlayArea>()?.transform;
                }

                return _trackerContainer;
            }
        }
        
        [Serializable]
        public class Version
        {
            public int major = 0;

            public int minor = 0;

            public int fix = 0;

            public Version(int major = 0, int minor = 0, int fix = 0)
            {
                this.major = major;
                this.minor = minor;
                this.fix = fix;
            }

            public static Version Parse(string version)
            {
                try
                {
                    // Needs at least three dot-separated integers. Parts beyond the third are
                    // ignored, and "2.1" throws on v[2] and falls back to 0.0.0.
                    var v = version.Split('.').ToList().Select(x => int.Parse(x)).ToList();

                    return new Version(v[0], v[1], v[2]);
                }
                catch (Exception)
                {
                    Debug.Log($"Can't parse {version} as version number");
                    return new Version();
                }
            }

            /// <summary>
            /// Compare reads fields of both sides with no null check, so comparing against null
            /// throws instead of returning false.
            /// </summary>
            public static bool operator >(Version v1, Version v2) => Compare(v1, v2) > 0;
            public static bool operator <(Version v1, Version v2) => Compare(v1, v2) < 0;
            public static bool operator >=(Version v1, Version v2) => Compare(v1, v2) >= 0;
            public static bool operator <=(Version v1, Version v2) => Compare(v1, v2) <= 0;
            public static bool operator ==(Version v1, Version v2) => Compare(v1, v2) == 0;
            public static bool operator !=(Version v1, Version v2) => Compare(v1, v2) != 0;

            /// <summary>
            /// Orders by major, then minor, then fix. For example 2.0.9 &lt; 2.1.0 because minor
            /// decides before fix.
            /// </summary>
            public static int Compare(Version v1, Version v2)
            {
                /// V1 > V2 => 1
                /// V1 < V2 => -1
                /// V1 = V2 => 0

                if (v1.major > v2.major)
                    return 1;

                if (v1.major < v2.major)
                    return -1;

                if (v1.minor > v2.minor)
                    return 1;

                if (v1.minor < v2.minor)
                    return -1;

                if (v1.fix > v2.fix)
                    return 1;

                if (v1.fix < v2.fix)
                    return -1;

                return 0;
            }
        }

        [Serializable]
        public class UnityEventGameObject : UnityEvent<GameObject>
        {
            // Empty class
        }

        /// <summary>
        /// Information about a known tracker
        /// </summary>
        public struct TrackerInfo
        {
            public bool Connected;
            public string SerialNumber;
            public string HardwareRevision;
            public GameObject Representation;
            public SteamVR_TrackedObject TrackedObjectComponent;
        }

        public UnityEventGameObject NewTrackerConnected = new UnityEventGameObject();
        public UnityEventGameObject TrackerReconnected = new UnityEventGameObject();
        public UnityEventGameObject TrackerDisconnected = new UnityEventGameObject();

        /// <summary>
        /// Keyed by OpenVR index. Iteration order of Values is what the positional accessors below
        /// index into, so positions are not stable across reconnects.
        /// </summary>
        private Dictionary<uint, TrackerInfo> _trackers = new Dictionary<uint, TrackerInfo>();
        private Dictionary<string, uint> _serialNumberToIndex = new Dictionary<string, uint>();
        public static bool Verbose => true;
        
        #endregion
        
        #region Setup
        
        /// <summary>
        /// Set up the SteamVR event used for Tracker connexion and disconnexion detection.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // The duplicate instance must not subscribe to DeviceConnected, or every connection
            // would be handled twice.
            if (DuplicatedSingleton) { return; }
            
            if (_trackerPrefab == null)
            {
                Debug.LogError("Can't start trackers detectionTracker prefab not set !TrackerManager");
            }

            // Initialize required dictionaries
            _trackers = new Dictionary<uint, TrackerInfo>();
            _serialNumberToIndex = new Dictionary<string, uint>();
            
            // Listen for OpenVR events
            SteamVR_Events.DeviceConnected.Listen(OnDeviceConnected);
        }

        private void Start()
        {
            // Checks the property, which looks the container up, so this warns only when no play
            // area exists.
            if (TrackerContainer == null)
            {
                Debug.LogWarning("Can't find the CameraRigTrackers " + 
                                 "will be created under the scene's root." + 
                                 "TrackerManager");
            }

            SearchForTrackers();
        }

        private void Update()
        {
            // Re-parent trackers into their container/disable them when we don't use the trackers (anymore)
            if (TrackerContainer)
            {
                // Iterate over all Tracker objects
                foreach (var tracker in GetRecursiveComponentsInChildren<Tracker>(TrackerContainer))
                {
                    // Get the information for this tracker
                    TrackerInfo? trackerInfo = 
                        tracker.index >= GetTrackersCount(false) ? 
                            null : 
                            GetTrackerInfo(tracker.index);
                    
                    // if we use this tracker index
                    if (trackerInfo is { Connected: true })
                    {
                        // Re-parent it to the corresponding gameObject & enable it
                        tracker.transform.SetParent(trackerInfo.Value.Representation.transform);
                        tracker.gameObject.SetActive(true);
                    }
                    else
                    {
                        // Re-parent it to the container & disable it
                        tracker.transform.SetParent(TrackerContainer);
                        tracker.gameObject.SetActive(false);
                    }
                    // Resets the local pose after reparenting so the Tracker sits exactly on its
                    // new parent.
                    tracker.transform.localPosition = Vector3.zero;
                    tracker.transform.localRotation = Quaternion.identity;
                }
            }
            
            // Keeps polling once per second while fewer trackers are connected than required. The
            // timer is reset inside SearchForTrackers.
            if (trackersRequired > Count)
            {
                _timeSinceLastSearch += Time.deltaTime;
                if (_timeSinceLastSearch > 1.0f)
                {
                    SearchForTrackers();
                }
            }
        }
        
        #endregion

        #region Accessors
        
        public static int Count => Instance?.GetTrackersCount() ?? 0;

        /*=======================================================
         * returns:
         * Shortcut for tracker transform
         ======================================================*/
        public static Transform GetTracker(uint index) => 
            index >= Count ? null : Instance?.GetTracker(index, false);
        
        /*=======================================================
         * returns:
         * Number of trackers (connected ones unless showDisconnected)
         ======================================================*/
        internal int GetTrackersCount(bool showDisconnected = false)
        {
            if(showDisconnected) return _trackers.Count;
            
            // Counts only trackers whose last event was a connection. Disconnected entries stay in
            // _trackers.
            return _trackers.Values.ToList()
                .FindAll(x => x.Connected).Count;
        }
        
        /*=======================================================
         * returns:
         * Transform when tracker < index count
         ======================================================*/
        internal Transform GetTracker(uint index, bool showDisconnected = false)
        {
            // index is unsigned, so index < 0 is always false. Only the upper bound matters.
            if (index < 0 || index >= GetTrackersCount(showDisconnected))
            {
                Debug.LogError("Can't get trackerIndex out of range !TrackerManager");
                return null;
            }
            
            // The index is a position in the dictionary's value order, after filtering when
            // showDisconnected is false, not an OpenVR index.
            return showDisconnected
                ? _trackers.Values.ToList()[(int)index].Representation?.transform 
                : _trackers.Values.ToList().FindAll(x => x.Connected)[(int)index].Representation?.transform;
        }

        /// <summary>
        /// Accessor for the tracker info
        /// </summary>
        /// <param name="index">The index of the tracker to get the information about</param>
        /// <param name="showDisconnected">Whether to return information about a disconnected tracker</param>
        /// <returns>The tracker information, or null if the index is out of range</returns>
        public TrackerInfo? GetTrackerInfo(uint index, bool showDisconnected = false)
        {
            if (index < 0 || index >= GetTrackersCount(showDisconnected))
            {
                Debug.LogError("Can't get trackerIndex out of range !TrackerManager");
                return null;
            }

            return showDisconnected
                ? _trackers.Values.ToList()[(int)index]
                : _trackers.Values.ToList().FindAll(x => x.Connected)[(int)index];
        }
        
        private T[] GetRecursiveComponentsInChildren<T>(Transform transform)
        {
            var components = transform.GetComponents<T>().ToList();
            foreach (Transform child in transform)
            {
                // Union removes duplicate component references while merging each child's results
                // depth-first.
                components = components.Union(GetRecursiveComponentsInChildren<T>(child)).ToList();
            }
            return components.ToArray();
        }
        
        #endregion

        #region Trackers management
        
        private void OnDeviceConnected(int steamVRIndex, bool connected)
        {
            if (OpenVR.System == null)
            {
                Debug.LogError("Can't initialized TrackerMaganer " +
                               "!OpenVR system not found but needed.TrackerManager");
                return;
            }

            // Both OpenVR and the dictionaries key devices by this unsigned index.
            uint openVRIndex = (uint)steamVRIndex;
            
            // If the device is connected
            if (connected)
            {
                // Check if device is a Tracker
                var (isTracker, _) = IsTracker((uint)steamVRIndex);
                if (!isTracker)
                {
                    return;
                }

                // Get the serial number, if not available return error
                var (serialNumber, sErrorSerialNumber) = GetSerialNumber(openVRIndex);
                if (sErrorSerialNumber != ETrackedPropertyError.TrackedProp_Success)
                {
                    Debug.LogError("Cannot get informations about connected tracker." +
                                   $"Reason: {sErrorSerialNumber}" +
                                   $"TrackerManager");
                    return;
                }

                // Get trackerHardwareRevisioon
                var (hardwareRevision, sErrorHardwareRevision) = GetProperty(openVRIndex, ETrackedDeviceProperty.Prop_HardwareRevision_String);
                
                if (sErrorHardwareRevision != ETrackedPropertyError.TrackedProp_Success)
                {
                    Debug.LogWarning("Cannot get hardwareRevision of connected tracker." +
                                     " Set 'ultimateTracker_rev1'.Reason: " + 
                                     $"{sErrorHardwareRevision}");
                    // The fallback name also takes the inverted-pivot branch below.
                    hardwareRevision = "ultimateTracker_rev1";
                }

                Debug.Log($"Tracker connected" +
                               $"Index:{steamVRIndex} ({serialNumber}/{hardwareRevision})" +
                               $"TrackerManager");

                TrackerInfo trackerInfo;
                UnityEventGameObject invokeType;

                // Either this tracker is already connected & disabled
                if (_serialNumberToIndex.TryGetValue(serialNumber, out var trackerIndex))
                {
                    // Get the tracker information & set its instantiated root as active
                    trackerInfo = _trackers[trackerIndex];
                    trackerInfo.TrackedObjectComponent.gameObject.SetActive(true);
                
                    // Remove it from the tracking list as we will re-add it with the new index at the end
                    _trackers.Remove(_serialNumberToIndex[serialNumber]);
                    _serialNumberToIndex.Remove(serialNumber);

                    invokeType = TrackerReconnected;
                }
                // Or this tracker is not connected & we don't have any info about it
                else
                {
                    if (_trackerPrefab == null)
                    {
                        Debug.LogError("Can't instantiate connected trackerTracker prefab not set !TrackerManager");
                        return;
                    }
                    
                    // Set the basic informations
                    trackerInfo.SerialNumber = serialNumber;
                    trackerInfo.HardwareRevision = hardwareRevision;

                    // Instantiate the tracker from the pre-defined prefab, parent it to the tracker container
                    trackerInfo.Representation =
                        Instantiate(_trackerPrefab, TrackerContainer);
                    trackerInfo.Representation.name = _trackerPrefab.name + "_" + serialNumber;

                    // Add an SteamVR Tracker object
                    trackerInfo.TrackedObjectComponent =
                        trackerInfo.Representation.AddComponent<SteamVR_TrackedObject>();

                    invokeType = NewTrackerConnected;

                    // tracker model that needs to be switched between left and right hand...
                    var version = new Version(0, 0, 0);

                    try
                    {
                        // Takes the five characters starting four past "rev" and strips spaces. A
                        // missing "rev" or a short string throws, and the version then stays
                        // 0.0.0.
                        version = Version.Parse(hardwareRevision.Substring(hardwareRevision.IndexOf("rev") + 4, 5).Replace(" ", ""));
                    }
                    catch (Exception) { }

                    // These revisions get an extra child rotated 180° about Z. Representation then
                    // points at the innermost child, so events and reparenting use the corrected
                    // frame.
                    if (version >= new Version(2, 1, 0) || hardwareRevision == "ultimateTracker_rev1")
                    {
                        GameObject trackerPivotOffset = new GameObject("invertedTrackerTransform_Pivot");

                        trackerPivotOffset.transform.SetParent(trackerInfo.Representation.transform);
                        trackerPivotOffset.transform.localPosition = Vector3.zero;

                        trackerPivotOffset.transform.localEulerAngles = new Vector3(0, 0, 180);
                        trackerPivotOffset.transform.localScale = Vector3.one;
                        
                        GameObject trackerOffset = new GameObject("invertedTrackerTransform");

                        trackerOffset.transform.SetParent(trackerPivotOffset.transform);
                        trackerOffset.transform.localPosition = Vector3.zero;
                        trackerOffset.transform.localRotation = Quaternion.identity;
                        trackerOffset.transform.localScale = Vector3.one;

                        trackerInfo.Representation = trackerOffset;
                    }
                }

                // Update the tracker index as it may have changed
                trackerInfo.TrackedObjectComponent.SetDeviceIndex(steamVRIndex);

                // Update tracker connexion status
                trackerInfo.Connected = true;

                // Add it to our one rows dictionaries. A disconnected tracker that still holds this
                // index gives it up.
                if (_trackers.TryGetValue(openVRIndex, out var previous)) _serialNumberToIndex.Remove(previous.SerialNumber);
                _trackers[openVRIndex] = trackerInfo;
                _serialNumberToIndex.Add(trackerInfo.SerialNumber, openVRIndex);
                
                // Event
                invokeType.Invoke(trackerInfo.Representation);
            }
            else if(_trackers.TryGetValue(openVRIndex, out var trackerInfo))
            {
                Debug.Log($"Tracker disconnectedIndex:{openVRIndex}" +
                               $"TrackerManager");
                
                // Disable the tracker's instantiated root & update connected state
                trackerInfo.TrackedObjectComponent.gameObject.SetActive(false);
                trackerInfo.Connected = false;
                // TrackerInfo is a struct, so the modified copy must be written back to the
                // dictionary.
                _trackers[openVRIndex] = trackerInfo;
                
                // Event
                TrackerDisconnected.Invoke(trackerInfo.Representation);
            }
        }

        /// <summary>
        /// Searches for trackers that are connected but not known yet.
        /// </summary>
        private void SearchForTrackers()
        {
            _timeSinceLastSearch = 0.0f;
            
            // Probes only OpenVR indices 0–15. Devices at higher indices are never found by
            // polling.
            for (uint index = 0; index < 16; index++)
            {
                // Get the serial number, if we don't have any (= no tracker found at this index)
                var (serialNumber, sErrorSerialNumber) = GetSerialNumber(index);
                if (sErrorSerialNumber != ETrackedPropertyError.TrackedProp_Success)
                {
                    continue;
                }
                
                // Check if the device is a tracker
                var (isTracker, _) = IsTracker((uint)index);
                if (isTracker)
                {
                    // if we don't know about that tracker yet
                    if (!_serialNumberToIndex.ContainsKey(serialNumber))
                    {
                        // Invoke the event to add it
                        OnDeviceConnected((int)index, IsDeviceConnected(index));
                    }
                }
            }
        }

        /// <summary>
        /// Utility to know if a device is connected or not
        /// </summary>
        /// <param name="openVRIndex">The OpenVR index (unique identifier) of the device</param>
        private static bool IsDeviceConnected(uint openVRIndex)
        {
            return OpenVR.System.IsTrackedDeviceConnected(openVRIndex);
        }

        /// <summary>
        /// Get a device's serial number
        /// </summary>
        /// <param name="openVRIndex">The OpenVR index (unique identifier) of the device</param>
        private static (string, ETrackedPropertyError) GetSerialNumber(uint openVRIndex)
        {
            try
            {
                // Serial numbers are read into a 64-character buffer. Longer values are not
                // returned as success.
                var sBuilder = new System.Text.StringBuilder(64);
                var errorSb = ETrackedPropertyError.TrackedProp_Success;
                OpenVR.System.GetStringTrackedDeviceProperty(openVRIndex, ETrackedDeviceProperty.Prop_SerialNumber_String, sBuilder, 64, ref errorSb);
            
                return ((errorSb == ETrackedPropertyError.TrackedProp_Success) ? sBuilder.ToString() : null, errorSb);
            }
            catch (Exception)
            {
                // Any exception, for example OpenVR.System being null, is reported as
                // InvalidOperation, so callers treat it as "no device here".
                return (null, ETrackedPropertyError.TrackedProp_InvalidOperation);
            }
        }

        /// <summary>
        /// Get a device's string property
        /// </summary>
        /// <param name="openVRIndex">The OpenVR index (unique identifier) of the device</param>
        private static (string, ETrackedPropertyError) GetProperty(uint openVRIndex, ETrackedDeviceProperty property)
        {
            try
            {
                var sBuilder = new System.Text.StringBuilder(64);
                var errorSb = ETrackedPropertyError.TrackedProp_Success;
            
                OpenVR.System.GetStringTrackedDeviceProperty(openVRIndex, property, sBuilder, 64, ref errorSb);
                return ((errorSb == ETrackedPropertyError.TrackedProp_Success) ? sBuilder.ToString() : null, errorSb);
            }
            catch (Exception)
            {
                return (null, ETrackedPropertyError.TrackedProp_InvalidOperation);
            }
        }

        /// <summary>
        /// Utility to get a device's render model name
        /// </summary>
        /// <param name="openVRIndex">The OpenVR index (unique identifier) of the device</param>
        private static (string, ETrackedPropertyError) GetRenderModelName(uint openVRIndex)
        {
            var errorSb = ETrackedPropertyError.TrackedProp_Success;
            var sBuilder = new System.Text.StringBuilder(64);
            OpenVR.System.GetStringTrackedDeviceProperty(openVRIndex, ETrackedDeviceProperty.Prop_RenderModelName_String, sBuilder, 64, ref errorSb);
            
            return ((errorSb == ETrackedPropertyError.TrackedProp_Success) ? sBuilder.ToString() : null, errorSb);
        }

        /// <summary>
        /// Utility to know if a device is a tracker (which we want).
        /// </summary>
        /// <param name="openVRIndex">The OpenVR index (unique identifier) of the device</param>
        private static (bool, ETrackedPropertyError) IsTracker(uint openVRIndex)
        {
            // Check if it's a generic tracker or an HTC Tracker
            var deviceClass = OpenVR.System.GetTrackedDeviceClass(openVRIndex);
            
            // Get RenderModelName
            var (renderModelName, sErrorRenderModelName) = GetRenderModelName(openVRIndex);
            if (sErrorRenderModelName != ETrackedPropertyError.TrackedProp_Success)
            {
                return (false, sErrorRenderModelName);
            }
            
            // Both conditions are needed: the render model name must contain "tracker", and the
            // device class must be GenericTracker or Controller.
            return (renderModelName.Contains("tracker")
                    && (deviceClass == ETrackedDeviceClass.GenericTracker
                        || deviceClass == ETrackedDeviceClass.Controller), ETrackedPropertyError.TrackedProp_Success);
        }
        
        #endregion
    }
}
