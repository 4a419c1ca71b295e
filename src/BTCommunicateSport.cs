/// <summary>
/// The Sport device. Nothing tells how its protocol differs, so it speaks the jump rope's.
/// </summary>
public class BTCommunicateSport : BTCommunicateJumpRope
{
}
