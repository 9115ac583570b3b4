/*
@file MonoSingleton.cs
@description Mono 单例
*/
using UnityEngine;

/// <summary>
/// Mono单例继承自MonoBehaviour
/// 只需要继承此类并修改Singleton的类型即可
/// 例 ： class Test:MonoSingleton<Test>
/// 
/// 1.获取该类的单例，通过Instance，它被声明成了静态的属性
/// 例 ：Test为扩展自MonoSingleton类
///      Test.Instance即可获取单例
///      
/// 2.如果类中有Awake方法请重载并在重载方法中调用base.Awake();
/// 
/// 3.本单例不使用DontDestroyOnLoad()，如果有需要请重载Awake
/// </summary>
/// <typeparam name="T">单例的类型</typeparam>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Holds whichever instance ran Awake last; it is null until the first Awake.
    /// </summary>
    private static T m_instance;

    /// <summary>
    /// Gets the instance.
    /// 得到单例
    /// </summary>
    /// <value>The instance.</value>
    public static T Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Subclasses that override this must call base.Awake, or Instance stays null.
    /// </summary>
    protected virtual void Awake()
    {
        m_instance = this as T;
    }
}
