/*
 * Checks that Pool.Destroy deactivates a pooled instance so that the next Pool.Instantiate of the
 * same prefab returns that same object, active and at the new position, and that an object no pool
 * made is refused and left active.
 */
using UnityEngine;
using Xunit;

public class PoolTests
{
	public PoolTests()
	{
		// xUnit builds a new instance for every test, so this reset runs before each one.
		EngineLoop.Reset();
	}

	[Fact]
	public void DestroyedInstanceIsReusedForTheSamePrefab()
	{
		Transform prefab = EngineLoop.BuildAsset(() => new GameObject("Effect").transform);
		Transform first = Pool.Instantiate(prefab, Vector3.zero, Quaternion.identity);

		Assert.True(Pool.Destroy(first.gameObject));
		Assert.False(first.gameObject.active);
		Transform second = Pool.Instantiate(prefab, new Vector3(1, 2, 3), Quaternion.identity);

		Assert.Same(first, second);
		Assert.True(second.gameObject.active);
		Assert.Equal(new Vector3(1, 2, 3), second.position);
	}

	[Fact]
	public void ObjectNotFromAPoolIsLeftToTheCaller()
	{
		GameObject plain = new GameObject("Plain");

		Assert.False(Pool.Destroy(plain));
		Assert.True(plain.active);
	}
}
