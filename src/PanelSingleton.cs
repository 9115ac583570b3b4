/*
 * Each panel subclass exposes its most recently awakened instance through the static Instance
 * property.
 */
using UnityEngine;

public abstract class PanelSingleton<T> : BasePanel where T : BasePanel
{
	// 定义一个静态变量来保存类的实例
	private static T m_instance;

	public static T Instance
	{
		get { return m_instance; }
	}

	protected virtual void Awake()
	{
		m_instance = this as T;
	}
}
