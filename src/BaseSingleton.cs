/*
 * Lazily creates one shared T on first read of Instance and returns it on every later read.
 */
using System;

public abstract class BaseSingleton<T> where T : new() {
    protected BaseSingleton()
    {}

    private static T m_instance;
	
	public static T Instance {
		get {
			if (m_instance == null) {
				
				m_instance = Activator.CreateInstance<T> ();
			}
			return m_instance;
		}

	}
}    
