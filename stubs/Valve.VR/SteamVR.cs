// Stand-in for the SteamVR runtime and plugin (a device): no headset is here, so OpenVR.System is
// null until the host sets a CVRSystem, whose table of devices answers the property queries and
// raises DeviceConnected when a device is plugged or unplugged.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

namespace Valve.VR
{
    public enum ETrackedPropertyError
    {
        TrackedProp_Success = 0,
        TrackedProp_BufferTooSmall = 3,
        TrackedProp_InvalidDevice = 5,
        TrackedProp_ValueNotProvidedByDevice = 7,
        TrackedProp_InvalidOperation = 11
    }

    public enum ETrackedDeviceProperty
    {
        Prop_SerialNumber_String = 1002,
        Prop_RenderModelName_String = 1003,
        Prop_HardwareRevision_String = 1017
    }

    public enum ETrackedDeviceClass
    {
        Invalid = 0,
        HMD = 1,
        Controller = 2,
        GenericTracker = 3
    }

    public static class OpenVR
    {
        public static CVRSystem System;
    }

    public class TrackedDevice
    {
        public ETrackedDeviceClass deviceClass;
        public string serialNumber;
        public string hardwareRevision;
        public string renderModelName;
        public bool connected;
    }

    public class CVRSystem
    {
        public readonly Dictionary<uint, TrackedDevice> devices = new Dictionary<uint, TrackedDevice>();

        /// <summary>
        /// Puts a device at an index (or unplugs it) and tells the listeners.
        /// </summary>
        public void SetConnected(uint index, TrackedDevice device, bool connected)
        {
            devices[index] = device;
            device.connected = connected;
            SteamVR_Events.DeviceConnected.Send((int)index, connected);
        }

        public ETrackedDeviceClass GetTrackedDeviceClass(uint unDeviceIndex)
        {
            return devices.TryGetValue(unDeviceIndex, out var d) ? d.deviceClass : ETrackedDeviceClass.Invalid;
        }

        public bool IsTrackedDeviceConnected(uint unDeviceIndex)
        {
            return devices.TryGetValue(unDeviceIndex, out var d) && d.connected;
        }

        /// <summary>
        /// Returns the length the value needs with its terminating zero, or 0 with an error.
        /// </summary>
        public uint GetStringTrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, StringBuilder pchValue, uint unBufferSize, ref ETrackedPropertyError pError)
        {
            pchValue.Clear();
            if (!devices.TryGetValue(unDeviceIndex, out var d))
            {
                pError = ETrackedPropertyError.TrackedProp_InvalidDevice;
                return 0;
            }
            string value = prop == ETrackedDeviceProperty.Prop_SerialNumber_String ? d.serialNumber
                : prop == ETrackedDeviceProperty.Prop_RenderModelName_String ? d.renderModelName
                : d.hardwareRevision;
            if (value == null)
            {
                pError = ETrackedPropertyError.TrackedProp_ValueNotProvidedByDevice;
                return 0;
            }
            if (value.Length + 1 > unBufferSize)
            {
                pError = ETrackedPropertyError.TrackedProp_BufferTooSmall;
                return (uint)value.Length + 1;
            }
            pchValue.Append(value);
            pError = ETrackedPropertyError.TrackedProp_Success;
            return (uint)value.Length + 1;
        }
    }

    public static class SteamVR_Events
    {
        public static Event<int, bool> DeviceConnected = new Event<int, bool>();

        public class Event<T0, T1>
        {
            readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();

            public void Listen(UnityAction<T0, T1> action) => listeners.Add(action);

            /// <summary>
            /// A listener whose object has been destroyed is not called.
            /// </summary>
            public void Send(T0 arg0, T1 arg1)
            {
                foreach (var action in listeners.ToArray())
                {
                    if (!(action.Target is Object o) || o) action(arg0, arg1);
                }
            }
        }
    }

    public class SteamVR_PlayArea : MonoBehaviour
    {
    }

    public class SteamVR_TrackedObject : MonoBehaviour
    {
        public int index = -1;

        public void SetDeviceIndex(int index)
        {
            this.index = index;
        }
    }
}
