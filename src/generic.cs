/*
 * Holds one integer together with one GameObject reference.
 */
using UnityEngine;

public class generic : MonoBehaviour {

	public int intValue;
	public GameObject theGameObject;

}
