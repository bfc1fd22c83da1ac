/*
 * Lazily finds the one component of type T under ParentOfDisabled, inactive children included, and
 * caches it.
 */
using UnityEngine;

public class DisabledSingleton<T> where T : Component
{
	private static T sInstance;
	
	public static T instance
	{
		get
		{
			if( sInstance == null )
			{
				if( ParentOfDisabled.instance != null )
				{
					Component[] components = ParentOfDisabled.instance.GetComponentsInChildren( typeof( T ), true );
					// Zero or several matches log an error and return null, and nothing is cached,
					// so the search runs again next time.
					if( components.Length != 1 )
					{
						GeneratedPlugin.DebugLogError( "expecting there to be 1 " + typeof( T ) + " singleton" );
					}
					else
					{
						sInstance = components[ 0 ] as T;
					}
				}
				else
				{
					GeneratedPlugin.DebugLogWarning( "ParentOfDisabled.instance was null?" );
				}
			}
			return sInstance;
		}
	}
}
