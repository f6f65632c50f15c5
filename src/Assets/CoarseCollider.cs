/*
 * Gives all child mesh renderers one shared copy of the first renderer's material and recolours it
 * whenever the tile fires OnColorChange, destroying the copy with the object.
 */
using UnityEngine;

public class CoarseCollider : MonoBehaviour
{
	public Tile3D tile;
	private Material material;

	private void Awake()
	{
		var meshRenderers = GetComponentsInChildren<MeshRenderer>();
		material = Object.Instantiate(meshRenderers[0].material);

		tile.OnColorChange += UpdateColor;

		foreach (MeshRenderer renderer in meshRenderers)
		{
			renderer.material = material;
		}
	}

	private void OnDestroy()
	{
		tile.OnColorChange -= UpdateColor;
		Destroy(material);
	}

	private void UpdateColor(Color color)
	{
		material.color = color;
	}
}
