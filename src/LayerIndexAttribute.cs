/*
 * Marker attribute for inspector fields, carrying no data or settings.
 */
using UnityEngine;

public class LayerIndexAttribute : PropertyAttribute
{
	
	public LayerIndexAttribute() {}
	
	
}
