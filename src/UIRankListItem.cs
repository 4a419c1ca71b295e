/*
 * Shows one rank entry by writing its number, user name, count and calorie into the row's four
 * Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the monthly rank list.
/// </summary>
public class UIRankListItem : MonoBehaviour
{
    public Text TextNo;
    public Text TextUserName;
    public Text TextNums;
    public Text TextCalorie;

    /// <summary>
    /// Overwrites all four texts, so a reused row keeps nothing from its earlier entry.
    /// </summary>
    public void SetData(RankInfo info)
    {
        TextNo.text = info.no.ToString();
        TextUserName.text = info.username;
        TextNums.text = info.nums.ToString();
        TextCalorie.text = info.calorie.ToString();
    }
}
