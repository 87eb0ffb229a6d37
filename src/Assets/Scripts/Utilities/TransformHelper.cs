/*
 * Caches the object's Transform in Awake and exposes it through the Transform property for
 * subclasses and other callers.
 */
using UnityEngine;

public class TransformHelper : MonoBehaviour
{
	protected Transform transf;
	
	public Transform Transform
	{
		get
		{
			return transf;
		}
	}
	
	public virtual void Awake()
	{		
		try
		{
			transf = transform;
		}
		catch
		{
			Logging.LogWarning("[TransformHelper] Awake dropped");
		}
	}
}
