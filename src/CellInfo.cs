using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain holder pairing a cell position with its object and label.
/// </summary>
public class CellInfo
{
    public Vector2 Position;
    public GameObject Item;
    public Text Text;
}
