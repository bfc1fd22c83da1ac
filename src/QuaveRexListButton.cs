/*
 * Holds an internal MUIList reference and a public root object, with no behaviour.
 */
using UnityEngine;

public class QuaveRexListButton : MonoBehaviour {

	internal MUIList list;
	public GameObject rootObj;
}
