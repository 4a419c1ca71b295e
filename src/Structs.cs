/*
 * Plain data shapes for device connection settings, server replies that wrap a result code, a
 * message and content, and user, ranking and record data. All structs except RopeSkippingRecord
 * carry the Serializable attribute, so Unity's serializer can map their public fields.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct DeviceInfo
{
    public string DeviceName;
    public string ServiceUUID;
    public string SubscribeCharacteristic;
    public string WriteCharacteristic;
    public DeviceMode Mode;
}
public enum DeviceMode
{
    JumpRope,
    Sport
}
[System.Serializable]
public struct HelpInfo {
    public string help;
}
[System.Serializable]
public struct HelpInfoResultData {
    public int resultCode;
    public string resultMsg;
    public HelpInfo resultContent;
}
[System.Serializable]
public struct UrlInfo {
    public string url;
}

[System.Serializable]
public struct LoginToken
{
    public string loginToken;
}

[System.Serializable]
public struct UserInfo
{
    public string img;
    public string sex;
    public string name;
    /// <summary>
    /// Weight, age and height are strings rather than numbers.
    /// </summary>
    public string weight;
    public string age;
    public string height;
}

[System.Serializable]
public struct VersionInfoResultData
{
    public int resultCode;
    public string resultMsg;
    /// <summary>
    /// The content is a nested serializable struct, so the wrapper and its content map together.
    /// </summary>
    public VersionInfo resultContent;
}
[System.Serializable]
public struct VersionInfo
{
    public string version;
}

[System.Serializable]
public struct RankContentInfo
{
    public int no;
    public int totalCalorie;
    public int totalNums;
    /// <summary>
    /// This is an array of a serializable struct, which Unity's serializer can fill.
    /// </summary>
    public RankInfo[] list;
}

[System.Serializable]
public struct RankInfo 
{
    public int no;
    public string username;
    public string img;
    public int nums;
    public int calorie;
}

[System.Serializable]
public struct RecordInfoTotal
{
    public int totalTime;
    public int totalNums;
    public int totalCalorie;
    public RecordInfo[] list;
}
[System.Serializable]
public struct RecordInfo
{
    // A string, since the engine's JSON mapping cannot fill a DateTime.
    public string date;
    public int nums;
}

public struct RopeSkippingRecord
{
    public int calorie;
    public int time;
    public int nums;
    /// <summary>
    /// This is a DateTime, unlike RecordInfo.date, and this struct is not marked Serializable.
    /// </summary>
    public DateTime date;
}
