/*
 * Default placement and pool despawn that world objects may override.
 */
using UnityEngine;

public class CollidableObject : MonoBehaviour
{
	public virtual void SetPosition(Vector3 position)
	{
		transform.position = position;
	}
	public virtual void Despawn()
	{
		Pool.Destroy(gameObject);
	}
}
