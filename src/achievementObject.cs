/*
 * Holds the check mark that a stage-one achievement row shows.
 */
using UnityEngine;

public class achievementObject : MonoBehaviour 
{
	public GameObject theCheck;
}
