/*
 * Declares every request GameMode can send to a connected device, such as pairing, resetting the
 * count, asking for the current or seven-day counts, starting the three exercise modes and ending
 * free mode. It also declares the one entry point for the data the device sends back. Every call
 * is handed the GameMode, the helper, the device entry and the write characteristic, so an
 * implementation needs no connection state of its own.
 */
using ArduinoBluetoothAPI;

/// <summary>
/// The protocol GameMode speaks with a connected device; one implementation per DeviceMode.
/// </summary>
public abstract class BTCommunicate
{
    public abstract void SendPairCode(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh);

    public abstract void ResetCountTo0(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh);

    public abstract void SendGetCurrentCount(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh);

    public abstract void SendGet7DayCount(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh);

    public abstract void CountDownTickGo(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh, int tickMinuteSet, int tickSecondSet);

    public abstract void CountDownCountGo(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh, int countCountSet);

    public abstract void CountDownFreeGo(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh);

    public abstract void SendFreeComplete(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh);

    /// <summary>
    /// The value is the raw received frame. An implementation reads its bytes and reports the
    /// result through gameMode.
    /// </summary>
    public abstract void OnCharacteristicChanged(GameMode gameMode, BluetoothHelper helper, byte[] value, BluetoothHelperCharacteristic characteristic);
}
