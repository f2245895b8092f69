/*
 * Singleton variant that, once the base Awake accepts this instance, keeps its GameObject across
 * scene loads.
 */
using UnityEngine;

/// <summary>
/// グローバル (シーンを跨いで存在し続ける)</summary>
public class PersistentSingleton<T> : Singleton<T> where T : Component
{
    // 初回生成
    protected override bool Awake()
    {
        if (!base.Awake())
        {
            return false;
        }

        DontDestroyOnLoad(gameObject);
        return true;
    }
}
