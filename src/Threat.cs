using UnityEngine;

/// <summary>
/// A threat is a point in the level which can kill a player by contact or bounds.
/// </summary>
public abstract class Threat : MonoBehaviour
{
	public static Threat Instance;
	
	public FXCameraShake cameraShake;
	public string category;
	
	/// Returns whether a given position is in the threat's bounds.
	public abstract bool Contains(Vector3 position);
	
	/// Returns the point in space at which the camera should be placed.
	public virtual Vector3 GetCameraTarget()
	{
		return transform.position;
	}
	
	/// Returns the distance from the threat's bounds to a given point.
	public virtual float GetDistanceToPoint(Vector3 point)
	{
		return Vector3.Distance(transform.position, point);
	}
	
	private void OnLocationUnloaded()
	{
		Destroy(gameObject);
	}
	
	protected virtual void Awake()
	{
		// Last awakened threat wins; only one threat is reachable through Instance.
		Instance = this;
		
		// Always destroy the threat when the location is unloaded.
		Location.Unloaded += OnLocationUnloaded;
	}
	
	protected virtual void OnDestroy()
	{
		Location.Unloaded -= OnLocationUnloaded;
	}
}
