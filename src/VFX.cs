/// <summary>
/// Static entry point for a stun effect; Stun changes nothing.
/// </summary>
public static class VFX
{
    public static void Stun(UnitAvatar unit, UnitAvatar target)
    {
        
    }
}
