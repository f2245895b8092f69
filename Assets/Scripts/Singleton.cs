using UnityEngine;

/// <summary>
/// 基底(シングルトンにしたいものは継承させたい</summary>
public class Singleton<T> : MonoBehaviour where T : Component
{
    protected static T m_Instance; //インスタンス
    static bool m_IsDestroy; //破棄済みか

    // インスタンス
    public static T I
    {
        get
        {
            if (m_Instance == null)
            {
                // AddComponent runs Awake right away, which sets m_Instance before the return
                // below.
                new GameObject(typeof(T).Name).AddComponent<T>();
            }

            return m_Instance;
        }
    }

    // 破棄されているかどうか
    public static bool IsDestroy { get { return m_IsDestroy; } }

    /// <summary>
    /// 初回起動時に呼ばれる</summary>
    protected virtual bool Awake()
    {
        // 存在するので2個目以降は壊していく
        if (m_Instance != null)
        {
            Destroy(gameObject);
            return false;
        }
        m_Instance = this as T;
        m_IsDestroy = false;
        return true;
    }

    /// <summary>
    /// 破棄</summary>
    protected virtual void OnDestroy()
    {
        // A destroyed duplicate must not clear the live instance.
        if (m_Instance == this)
        {
            m_Instance = null;
            m_IsDestroy = true;
        }
    }
}
