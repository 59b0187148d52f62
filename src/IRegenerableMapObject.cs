/*
 * Map object that can regrow: loads saved state, scales toward a target, and takes profit and time
 * multipliers.
 */
using UnityEngine;

public interface IRegenerableMapObject : IRegenerableMapObjectInfo
{
    void LoadCurrentState(IRegenerableMapObjectInfo info);
    bool CanRegrow();
    void LerpToScale(Vector3 targetObjectScale);
    void SetProfitAndTimeMultiplier(float profitMultiplier, float timeMultiplier);
}
