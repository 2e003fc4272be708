/*
 * Returns a pooled effect to the pool when it is re-enabled under a Normal Tile.
 */
using UnityEngine;

public class UnspawnEffect : MonoBehaviour
{
    private bool ifFirst = false;
    
    public void OnEnable()
    {
        // The first enable is skipped; every later one, such as after a pool respawn, checks one
        // frame later against the parent it has at that time.
        if (!ifFirst) { ifFirst = true;  return; }
        
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            if (transform.parent.GetComponent<Tile>() != null)
            {
                Tile TT = transform.parent.GetComponent<Tile>();
                
                if (TT.tileType == TileTypeEnum.Normal)
                {
                    Unspawn();
                }
            }
        });
    }
    
    public void Unspawn()
    {
        ObjectPoolManager.Unspawn(transform);
    }
    
}
