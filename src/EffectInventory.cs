/*
 * Unity MonoBehaviour whose Start and Update methods run no code.
 */
using UnityEngine;

public class EffectInventory : MonoBehaviour 
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
