/*
 * Holds the player's own FacebookEntry in one static field.
 */
using UnityEngine;

public class LoginFacebookMe
{
	public static FacebookEntry myFacebookEntry;
}
