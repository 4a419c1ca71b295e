/*
 * Sends each GameMode request as a single framed write and reads each frame the rope sends. Write
 * assembles the frame as code, length, data and checksum and hands it to the helper. Incoming
 * frames are chosen by their first byte and passed to GameMode's update methods, some whole and
 * some decoded. Seven-day frames are collected in GameMode's list until the number the rope
 * announced is reached.
 */
using System;
using ArduinoBluetoothAPI;
using UnityEngine;

/// <summary>
/// The jump rope's protocol. Every frame is [code][length][data...][checksum], the checksum from
/// GameMode.GetCheckSumByte; counts are 3 bytes and ticks 2 bytes, big-endian.
/// </summary>
public class BTCommunicateJumpRope : BTCommunicate
{
    // App to rope.
    public const byte CodePair = 0x01;              // no data
    public const byte CodeResetCount = 0x02;        // no data
    public const byte CodeCurrentCount = 0x03;      // no data; the rope answers, and sends it at each jump: [count]
    public const byte Code7DayCount = 0x04;         // no data; the rope answers one frame a day: [index][total][month][day][count]
    public const byte CodeTickGo = 0x05;            // [minutes][seconds]
    public const byte CodeCountGo = 0x06;           // [count, 2 bytes]
    public const byte CodeFreeGo = 0x07;            // no data
    public const byte CodeFreeComplete = 0x08;      // no data
    // Rope to app.
    public const byte CodeTickCount = 0x15;         // [count] in the timed mode
    public const byte CodeCountCount = 0x16;        // [count] in the count mode
    public const byte CodeFreeCount = 0x17;         // [count] in the free mode
    public const byte CodeTickEnterOrQuit = 0x25;   // [1 enter / 0 quit][tick]
    public const byte CodeCountEnterOrQuit = 0x26;  // [1 enter / 0 quit][tick]
    public const byte CodeFreeStartOrComplete = 0x27; // [1 start / 0 complete]

    protected void Write(GameMode gameMode, BluetoothHelper helper, BluetoothHelperCharacteristic writeCh, byte code, params byte[] data)
    {
        // The frame is three bytes longer than the data. For CodeTickGo with minutes 1 and seconds
        // 30, the frame is 05 02 01 1E followed by the checksum byte.
        byte[] frame = new byte[data.Length + 3];
        frame[0] = code;
        frame[1] = (byte)data.Length;
        Array.Copy(data, 0, frame, 2, data.Length);
        // The checksum is computed from the code, the length byte and the data, and it goes in the
        // last byte.
        frame[frame.Length - 1] = gameMode.GetCheckSumByte(code, frame[1], data);
        helper.WriteCharacteristic(writeCh, frame);
    }

    public override void SendPairCode(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh)
    {
        Write(gameMode, helper, writeCh, CodePair);
    }

    public override void ResetCountTo0(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh)
    {
        Write(gameMode, helper, writeCh, CodeResetCount);
    }

    public override void SendGetCurrentCount(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh)
    {
        Write(gameMode, helper, writeCh, CodeCurrentCount);
    }

    public override void SendGet7DayCount(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh)
    {
        Write(gameMode, helper, writeCh, Code7DayCount);
    }

    public override void CountDownTickGo(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh, int tickMinuteSet, int tickSecondSet)
    {
        // Each value is cut to its low 8 bits, so 300 seconds would go out as 44.
        Write(gameMode, helper, writeCh, CodeTickGo, (byte)tickMinuteSet, (byte)tickSecondSet);
    }

    public override void CountDownCountGo(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh, int countCountSet)
    {
        // The count is sent big-endian in two bytes. For example, 1000 goes out as 03 E8, and
        // values above 65535 lose their high bits.
        Write(gameMode, helper, writeCh, CodeCountGo, (byte)(countCountSet >> 8), (byte)countCountSet);
    }

    public override void CountDownFreeGo(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh)
    {
        Write(gameMode, helper, writeCh, CodeFreeGo);
    }

    public override void SendFreeComplete(GameMode gameMode, BluetoothHelper helper, DeviceInfo device, BluetoothHelperCharacteristic writeCh)
    {
        Write(gameMode, helper, writeCh, CodeFreeComplete);
    }

    public override void OnCharacteristicChanged(GameMode gameMode, BluetoothHelper helper, byte[] value, BluetoothHelperCharacteristic characteristic)
    {
        // The first byte picks the case, so an empty frame throws here.
        switch (value[0])
        {
            case CodeCurrentCount:
                gameMode.UpdateBluetoothDeviceCount(value);
                break;
            case Code7DayCount:
                // The records are kept until all the rope announced have come.
                gameMode._7DayByteRecords.Add(value);
                // The byte after the index is the total the rope announced. With a total of 7, the
                // update first runs on the seventh stored frame. The list is not cleared here, so
                // any later frame runs the update again.
                if (gameMode._7DayByteRecords.Count >= value[3])
                {
                    gameMode.Update7DayCount(gameMode._7DayByteRecords);
                }
                break;
            case CodeTickCount:
                gameMode.UpdateTickCount(value);
                break;
            case CodeCountCount:
                gameMode.UpdateCountCount(value);
                break;
            case CodeFreeCount:
                // The free count is decoded here from the three bytes after the code and length,
                // big-endian, so 00 01 2C gives 300. The other count cases pass the whole frame
                // on.
                gameMode.UpdateFreeCount((value[2] << 16) | (value[3] << 8) | value[4]);
                break;
            case CodeTickEnterOrQuit:
                gameMode.EnterOrQuitTickCount(value);
                break;
            case CodeCountEnterOrQuit:
                gameMode.EnterOrQuitCountCount(value);
                break;
            case CodeFreeStartOrComplete:
                // A first data byte of 1 starts the timer. Any other value completes it.
                if (value[2] == 1)
                {
                    gameMode.StartTime();
                }
                else
                {
                    gameMode.CompleteTime();
                }
                break;
            default:
                // Codes not listed here are only logged.
                Debug.Log(string.Format("OnCharacteristicChanged: unknown code 0x{0:X2}", value[0]));
                break;
        }
    }
}
