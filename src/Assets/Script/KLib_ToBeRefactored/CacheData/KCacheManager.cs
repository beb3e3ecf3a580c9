/*
 * A single shared registry of cache objects that broadcasts to all of them. Objects join through
 * KCacheBase's constructor. ClearAllCacheGameObject and NotifyAllCacheToReload call the matching
 * hook on each registered object. Entries are only added, never removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class KCacheManager
{
    List<KCacheBase> mListCachedObj = new List<KCacheBase>();

    public KCacheManager()
    {
    }

    static KCacheManager inst = new KCacheManager();
    public static KCacheManager GetInst()
    {
        return inst;
    }

    public void AddCacheObj( KCacheBase obj )
    {
        // Duplicates are detected by reference, so the same object registered twice is kept once.
        bool flag_add = true;
        foreach( KCacheBase existed in mListCachedObj )
        {
            if( obj == existed )
            {
                flag_add = false;
                break;
            }
        }

        if( flag_add )
        {
            mListCachedObj.Add( obj );
        }

        // Logs on every call, including when the object was already present and not added.
        Debug.Log(" [Cache System] : Add new cache:" + obj + ", cnt:" + mListCachedObj.Count + ", Cache:" + obj.ToString());
    }

    public void ClearAllCacheGameObject()
    {
        foreach( KCacheBase c in mListCachedObj )
        {
            c.ClearAssignGameObject();
        }
    }

    public void NotifyAllCacheToReload()
    {
        int count = 0;
        foreach (KCacheBase c in mListCachedObj)
        {
            c.NotifyToReload();
            count++;
        }
        Debug.Log("####################################" + count + " cache reloaded!!!!<<<<<<<<<<<<<<<<<<<<<<<<");
    }
}
