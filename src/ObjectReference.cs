/*
 * Holds an inspector-assigned array of Unity objects on a GameObject.
 */
using System;
using UnityEngine;

public class ObjectReference : MonoBehaviour
{
		public UnityEngine.Object[] objects;
	
		
}
