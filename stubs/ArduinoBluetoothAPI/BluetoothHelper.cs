// Stand-in for the ArduinoBluetoothAPI plug-in: the rope is a device and is not rebuilt. Which
// devices are nearby, each frame the rope sends and whether the phone has Bluetooth at all come
// from the host's part through BluetoothStandIn; events are raised on the main thread in a later
// frame, and each frame the app writes is kept and shown.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ArduinoBluetoothAPI
{
    public class BluetoothDevice
    {
        public string DeviceName { get; private set; }
        public string DeviceAddress { get; private set; }

        public BluetoothDevice(string deviceName, string deviceAddress)
        {
            DeviceName = deviceName;
            DeviceAddress = deviceAddress;
        }
    }

    public class BluetoothHelperService
    {
        private readonly string _name;

        public BluetoothHelperService(string name)
        {
            _name = name;
        }

        public string getName()
        {
            return _name;
        }
    }

    public class BluetoothHelperCharacteristic
    {
        private readonly string _name;
        private string _service;

        public BluetoothHelperCharacteristic(string name)
        {
            _name = name;
        }

        public void setService(string service)
        {
            _service = service;
        }

        public string getName()
        {
            return _name;
        }

        public string getService()
        {
            return _service;
        }
    }

    public class BluetoothHelper
    {
        public delegate void OnConnectedEvent(BluetoothHelper helper);
        public delegate void OnConnectionFailedEvent(BluetoothHelper helper);
        public delegate void OnDataReceivedEvent(BluetoothHelper helper);
        public delegate void OnScanEndedEvent(BluetoothHelper helper, LinkedList<BluetoothDevice> nearbyDevices);
        public delegate void OnCharacteristicChangedEvent(BluetoothHelper helper, byte[] value, BluetoothHelperCharacteristic characteristic);

        public static bool BLE;

        public event OnConnectedEvent OnConnected;
        public event OnConnectionFailedEvent OnConnectionFailed;
        public event OnDataReceivedEvent OnDataReceived;
        public event OnScanEndedEvent OnScanEnded;
        public event OnCharacteristicChangedEvent OnCharacteristicChanged;

        internal static BluetoothHelper Instance;

        private string _deviceName;
        private bool _connected;
        private BluetoothHelperCharacteristic _subscribed;
        private byte[] _lastValue = new byte[0];

        /// <summary>
        /// Null when the phone has no Bluetooth.
        /// </summary>
        public static BluetoothHelper GetInstance()
        {
            if (!BluetoothStandIn.HasBluetooth)
            {
                return null;
            }
            if (Instance == null)
            {
                Instance = new BluetoothHelper();
            }
            return Instance;
        }

        public bool isConnected()
        {
            return _connected;
        }

        public void setDeviceName(string deviceName)
        {
            _deviceName = deviceName;
        }

        public string getDeviceName()
        {
            return _deviceName;
        }

        public bool ScanNearbyDevices()
        {
            var devices = new LinkedList<BluetoothDevice>(BluetoothStandIn.Nearby);
            EngineHost.Post(() =>
            {
                if (OnScanEnded != null)
                {
                    OnScanEnded(this, devices);
                }
            });
            return true;
        }

        /// <summary>
        /// This connects only when a nearby entry has the set name, and the address is not used.
        /// The plug-in instead opens a link to the device.
        /// </summary>
        public void Connect()
        {
            bool found = BluetoothStandIn.Nearby.Any(device => device.DeviceName == _deviceName);
            EngineHost.Post(() =>
            {
                _connected = found;
                if (found && OnConnected != null)
                {
                    OnConnected(this);
                }
                if (!found && OnConnectionFailed != null)
                {
                    OnConnectionFailed(this);
                }
            });
        }

        public void Disconnect()
        {
            _connected = false;
            _subscribed = null;
        }

        public void Subscribe(BluetoothHelperCharacteristic characteristic)
        {
            // This only records the characteristic. The plug-in also asks the device to notify on
            // it.
            _subscribed = characteristic;
        }

        public void ReadCharacteristic(BluetoothHelperCharacteristic characteristic)
        {
            byte[] value = _lastValue;
            EngineHost.Post(() =>
            {
                if (OnCharacteristicChanged != null)
                {
                    OnCharacteristicChanged(this, value, characteristic);
                }
            });
        }

        public void WriteCharacteristic(BluetoothHelperCharacteristic characteristic, byte[] data)
        {
            if (!_connected)
            {
                Debug.LogWarning("Bluetooth stand-in: not connected, nothing written");
                return;
            }
            BluetoothStandIn.Written.Add(data);
            Debug.Log("Bluetooth stand-in: the app wrote " + BitConverter.ToString(data).Replace('-', ' '));
        }

        public string Read()
        {
            return System.Text.Encoding.ASCII.GetString(_lastValue);
        }

        public byte[] ReadBytes()
        {
            return _lastValue;
        }

        internal void Receive(byte[] frame)
        {
            if (!_connected || _subscribed == null)
            {
                Debug.LogWarning("Bluetooth stand-in: the rope is not connected, the frame is lost");
                return;
            }
            _lastValue = frame;
            if (OnCharacteristicChanged != null)
            {
                OnCharacteristicChanged(this, frame, _subscribed);
            }
        }
    }

    /// <summary>
    /// The host's part of the stand-in (player or test): the phone and the rope.
    /// </summary>
    public static class BluetoothStandIn
    {
        public static bool HasBluetooth = true;
        public static readonly List<BluetoothDevice> Nearby = new List<BluetoothDevice>();
        public static readonly List<byte[]> Written = new List<byte[]>();

        /// <summary>
        /// The connected rope sends a frame; the app sees it in a later frame.
        /// </summary>
        public static void Send(byte[] frame)
        {
            EngineHost.Post(() =>
            {
                if (BluetoothHelper.Instance == null)
                {
                    Debug.LogWarning("Bluetooth stand-in: no Bluetooth helper, the frame is lost");
                    return;
                }
                BluetoothHelper.Instance.Receive(frame);
            });
        }

        /// <summary>
        /// A new phone: Bluetooth on, nothing nearby, nothing written, no helper yet.
        /// </summary>
        public static void Reset()
        {
            HasBluetooth = true;
            Nearby.Clear();
            Written.Clear();
            BluetoothHelper.Instance = null;
        }
    }
}
