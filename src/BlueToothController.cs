/// <summary>
/// GameMode creates one and calls nothing on it yet.
/// </summary>
public class BlueToothController
{
}
