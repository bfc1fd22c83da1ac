/*
 * On button click, tears down all object pools and then loads the level named by levelName.
 */
using UnityEngine;

[AddComponentMenu("Frontend/Level Load Button")]
public class LevelLoadButton : MonoBehaviour
{
	public string levelName;

	public void Start()
	{
		MUIButton button = this.GetComponent<MUIButton>();

		button.AddClickCallback((MUIElement element) => {
			Pool.DestroyAllPools();
			Application.LoadLevel(levelName);
		});
	}
}
