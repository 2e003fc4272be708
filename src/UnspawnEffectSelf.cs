/*
 * Each enable schedules this object's return to the pool after time seconds, 1.2 by default.
 */
using UnityEngine;

public class UnspawnEffectSelf : MonoBehaviour
{
    public float time = 1.2f;
    
    private void OnEnable()
    {
        Transform tran = transform;
        
        ScheduledTaskManager.main.WaitFor(time).Then(() =>
        {
            // Unity's == treats a destroyed transform as null, so nothing is unspawned if the
            // object was destroyed meanwhile.
            if (tran != null)
            {
                
                ObjectPoolManager.Unspawn(tran);
            }
        });
    }
}
