/// <summary>
/// 成就状态：1 已解锁未领取，2 已领取
/// </summary>
public enum Achievement_S
{
    /// <summary>
    /// The claimed state (2) has no member, so code writes the literal 2.
    /// </summary>
    UNLOCKED_ACHIEVEMENT = 1
}
