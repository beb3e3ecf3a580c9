/*
 * Base for cache objects. Each instance registers itself with KCacheManager when constructed and
 * carries a reload flag that starts as true.
 */
using UnityEngine;


public abstract class KCacheBase
{
    public bool mReloadFlag = true;

    public KCacheBase()
    {
        KCacheManager.GetInst().AddCacheObj(this);
    }

    public abstract void UpdateComponets();

    public virtual void NotifyToReload()
    {
        mReloadFlag = true;
    }

    public virtual void ClearAssignGameObject()
    {
        
    }
}
