/*
 * Writes a nick and three integer totals into its texts as plain decimal strings and skips any
 * text left unset. SetInfo sets the name through SetNick.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the user's nick and today's totals for sharing.
/// </summary>
public class ShareInfoPanel : MonoBehaviour
{
    public Text TextNick;
    public Text TextNums;
    public Text TextTime;
    public Text TextCalorie;

    public void SetNick(string name)
    {
        if (TextNick)
        {
            TextNick.text = name;
        }
    }

    /// <summary>
    /// The time is shown as the raw integer, with no unit or clock formatting.
    /// </summary>
    public void SetInfo(string name, int nums, int time, int calorie)
    {
        SetNick(name);
        if (TextNums)
        {
            TextNums.text = nums.ToString();
        }
        if (TextTime)
        {
            TextTime.text = time.ToString();
        }
        if (TextCalorie)
        {
            TextCalorie.text = calorie.ToString();
        }
    }
}
