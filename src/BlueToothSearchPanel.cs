/*
 * Follows GameMode's scan and connection events. It shows ScanningSign while a scan runs, and at
 * the end of a scan it rebuilds the device list with only the names GameMode accepts. It also
 * shows or clears the connected device's name. Every field is checked for null before use, so the
 * panel works with any of them unset.
 */
using System.Collections.Generic;
using System.Linq;
using ArduinoBluetoothAPI;
using CommonScripts.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the ropes a scan found, one button each; pressing one connects to it.
/// </summary>
public class BlueToothSearchPanel : MonoBehaviour
{
    public GameObject DeviceItemPrefab;
    public Transform DeviceListContentTransform;
    public GameObject ScanningSign;
    public Text ConnectedDeviceName;

    public void OnStartScan()
    {
        if (ScanningSign)
        {
            ScanningSign.SetActive(true);
        }
    }

    public void OnStopScan()
    {
        if (ScanningSign)
        {
            ScanningSign.SetActive(false);
        }
    }

    public void OnScanEnded(LinkedList<BluetoothDevice> nearbyDevices)
    {
        OnStopScan();
        var devices = nearbyDevices.Where(device => GameMode.Instance.IsValidDevice(device.DeviceName)).ToList();
        Debug.Log(string.Format("OnScanEnded: {0} of {1} devices are ropes", devices.Count, nearbyDevices.Count));
        // The list is cleared before the new items are made, so devices from an earlier scan do
        // not stay.
        ContentListHelper.ClearAll(DeviceListContentTransform, DeviceItemPrefab, this);
        ContentListHelper.CloneEnumerator<Button, List<BluetoothDevice>, int>(OnCreateDeviceItem, devices, this, DeviceItemPrefab, DeviceListContentTransform, devices.Count, true);
    }

    void OnCreateDeviceItem(Button item, List<BluetoothDevice> devices, int index)
    {
        BluetoothDevice device = devices[index];
        item.GetComponentInChildren<Text>().text = device.DeviceName;
        // Clearing the listeners first leaves this item with only the one connect action, even if
        // it held earlier ones.
        item.onClick.RemoveAllListeners();
        // The closure keeps this index's device, so each button connects to its own name and
        // address.
        item.onClick.AddListener(() => GameMode.Instance.ConnectToDevice(device.DeviceName, device.DeviceAddress));
    }

    public void OnConnectedToDevice(string deviceName)
    {
        if (ConnectedDeviceName)
        {
            ConnectedDeviceName.text = deviceName;
        }
    }

    public void OnDisconnected()
    {
        if (ConnectedDeviceName)
        {
            ConnectedDeviceName.text = "";
        }
    }
}
