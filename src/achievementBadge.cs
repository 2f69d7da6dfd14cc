/*
 * Holds the object that a badge shows when it is unlocked.
 */
using UnityEngine;

public class achievementBadge : MonoBehaviour 
{
	public GameObject unlocked;
}
