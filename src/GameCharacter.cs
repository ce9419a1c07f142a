using UnityEngine;

/// <summary>
/// On each character prefab: the board mesh under the rider and the rim-light switch of its renderers.
/// </summary>
public class GameCharacter : MonoBehaviour
{
	/// <summary>
	/// The board under the rider, with a MeshFilter and MeshRenderer that take the selected board's mesh and material.
	/// </summary>
	public GameObject board;

	public void SetRimLight(bool _on)
	{
		foreach(Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			foreach(Material m in r.materials)
			{
				m.SetFloat("_RimLight", _on ? 1.0f : 0.0f);
			}
		}
	}
}
