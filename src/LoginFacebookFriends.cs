/*
 * Holds static lookups of FacebookEntry by string key, and an entry that pushes a changed icon to
 * its UI element.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginFacebookFriends
{
	public static Dictionary<string, FacebookEntry> facebookEntries;	// all friends
	
	public static Dictionary<string, FacebookEntry> facebookFriendsPlaying;	// those playing the game
}

public class FacebookEntry
{
	private Texture2D _icon;
	
	public string name = string.Empty;
	public string id = string.Empty;
	
	public Texture2D icon
	{
		get
		{
			return _icon;
		}
		
		set
		{
			// Only a different texture triggers work, and the element is updated only if one is
			// linked.
			if( value != _icon )
			{
				_icon = value;
				
				if( uiIconElement != null )
				{
					Util.DoReplacements( uiIconElement, "icon", _icon );
				}
			}
		}
	}
	
	public Transform uiIconElement = null;
}
