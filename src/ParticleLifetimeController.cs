using UnityEngine;

/// <summary>
/// Sits on the object of a ParticleSystem whose stop action is Callback. When the system stops,
/// the effect goes back to its unit, or is destroyed when there is none.
/// </summary>
public class ParticleLifetimeController : MonoBehaviour
{
    UnitAvatar _unit;
    GameObject _particleObj;

    public void SetUnit(UnitAvatar unit, GameObject particleObj)
    {
        _unit = unit;
        _particleObj = particleObj;
    }

    void OnParticleSystemStopped()
    {
        if (_unit != null)
            _unit.ParticleSystemStopped(_particleObj);
        else
            Destroy(_particleObj);
    }
}
