using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The target panel and its three modes: timed (tick), count and free. A session counts between
/// the rope's enter and quit (free: start and complete) and is saved when it ends.
/// </summary>
public class TargetController : MonoBehaviour
{
    public GameObject ConnectBlueToothHint;

    public InputField InputFieldTickMinute;
    public InputField InputFieldTickSecond;
    public Text TextTickCount;

    public InputField InputFieldCountSet;
    public Text TextCountCount;

    public Text TextFreeCount;

    public Text TextCurrentBTDeviceCount;

    public bool IsCounting { get; private set; }

    float _startTime;
    int _jumps;

    public void ShowConnectBlueTooth(bool show)
    {
        if (ConnectBlueToothHint)
        {
            ConnectBlueToothHint.SetActive(show);
        }
    }

    public void OnTickGo()
    {
        int minute;
        int second;
        // Both fields must parse as integers; otherwise nothing is sent and no message is shown.
        if (int.TryParse(InputFieldTickMinute.text, out minute) && int.TryParse(InputFieldTickSecond.text, out second))
        {
            GameMode.Instance.CountDownTickGo(minute, second);
        }
    }

    public void OnCountGo()
    {
        int count;
        if (int.TryParse(InputFieldCountSet.text, out count))
        {
            GameMode.Instance.CountDownCountGo(count);
        }
    }

    public void OnFreeGo()
    {
        GameMode.Instance.CountDownFreeGo();
    }

    public void OnFreeComplete()
    {
        GameMode.Instance.SendFreeComplete();
    }

    public void UpdateDeviceTickCount(int count)
    {
        ShowCount(TextTickCount, count);
    }

    public void UpdateDeviceCountCount(int count)
    {
        ShowCount(TextCountCount, count);
    }

    public void UpdateDeviceFreeCount(int count)
    {
        ShowCount(TextFreeCount, count);
    }

    public void UpdateCurrentBTDeviceCount(int count)
    {
        if (TextCurrentBTDeviceCount)
        {
            TextCurrentBTDeviceCount.text = count.ToString();
        }
    }

    /// <summary>
    /// On quit, tick is the seconds the rope counted.
    /// </summary>
    public void EnterOrQuitTickCount(int enterOrQuit, int tick)
    {
        EnterOrQuit(enterOrQuit, tick);
    }

    public void EnterOrQuitCountCount(int enterOrQuit, int tick)
    {
        EnterOrQuit(enterOrQuit, tick);
    }

    public void StartTime()
    {
        Begin();
    }

    public void CompleteTime()
    {
        // Free mode's length comes from the app's clock. Convert.ToInt32 rounds halves to even, so
        // 12.5 s is saved as 12.
        End(Convert.ToInt32(Time.time - _startTime));
    }

    void EnterOrQuit(int enterOrQuit, int tick)
    {
        if (enterOrQuit == 1)
        {
            Begin();
        }
        else
        {
            End(tick);
        }
    }

    void ShowCount(Text text, int count)
    {
        // The last count shown is what End saves.
        _jumps = count;
        if (text)
        {
            text.text = count.ToString();
        }
    }

    void Begin()
    {
        // A second enter restarts the session and drops the jumps counted so far.
        IsCounting = true;
        _startTime = Time.time;
        _jumps = 0;
    }

    void End(int seconds)
    {
        // A quit or complete with no session open saves nothing, so a repeated quit saves once.
        if (!IsCounting)
        {
            return;
        }
        IsCounting = false;
        // Each skip burns 0.8 to 1.2 calories, as in GameMode's free counting.
        GameMode.Instance.SaveRecord(Convert.ToInt32(_jumps * UnityEngine.Random.Range(0.8f, 1.2f)), seconds, _jumps);
    }
}
