using UnityEngine;
using System.Collections.Generic;

public class Stitcher
{
	/// <summary>
	/// The exposed stitch method called to bind a Clothing Game Object to an Avatar Game Object
	/// </summary>
	/// <param name="sourceClothing"> Parent Game Object of the Clothing to stitch to the Avatar</param>
	/// <param name="targetAvatar"> Parent Game Object of the Avatar to stitch the Clothing to</param>
	/// <returns></returns>
	public GameObject Stitch(GameObject sourceClothing, GameObject targetAvatar)
	{
		var transformCatalog = new TransformCatalog(targetAvatar.transform);
		var originalRenderers = sourceClothing.GetComponentsInChildren<SkinnedMeshRenderer>();
		var stitchedClothing = AddChild(sourceClothing, targetAvatar.transform);
		
		foreach (SkinnedMeshRenderer renderer in originalRenderers)
		{
			renderer.updateWhenOffscreen = true;
			var mesh = AddSkinnedMeshRenderer(renderer, stitchedClothing);
			mesh.updateWhenOffscreen = true;
		    mesh.bones = TranslateTransforms(renderer.bones, transformCatalog);
		}

		return stitchedClothing;
	}
	
	/// <summary>
	/// Binds the Clothing Game Object to the Avatar
	/// </summary>
	/// <param name="source"> the clothing game object to select</param>
	/// <param name="parent"> the avatar transform to bind the clothing game object to</param>
	/// <returns></returns>
	private GameObject AddChild(GameObject source, Transform parent)
	{
		source.transform.parent = parent;
		foreach (Transform child in source.transform)
			GameObject.Destroy(child.gameObject);
		return source;
	}
	
	/// <summary>
	/// Adding a Skinned Mesh Renderer component onto the Clothing Game Object for easier mesh transfer
	/// </summary>
	/// <param name="source"> Reference renderer from the Clothing Game Object</param>
	/// <param name="parent">Reference parent game object</param>
	/// <returns></returns>
	private SkinnedMeshRenderer AddSkinnedMeshRenderer(SkinnedMeshRenderer source, GameObject parent)
	{
		var gameObject = new GameObject(source.name){transform = {parent = parent.transform}};
		var resultRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
		resultRenderer.sharedMesh = source.sharedMesh;
		resultRenderer.materials = source.materials;
		resultRenderer.updateWhenOffscreen = true;

		return resultRenderer;
	}

	private Transform[] TranslateTransforms(Transform[] sources, TransformCatalog transformCatalog)
	{
		var resultSet = new Transform[sources.Length];
		for (var i = 0; i < sources.Length; i++)
		{
			resultSet[i] = DictionaryExtensions.Find(transformCatalog, sources[i].name);
		}

		return resultSet;
	}
	
	/// <summary>
	/// This Class will create a Dictionary that stores all the game object transforms and their names.
	/// When we create the skinned mesh renderer we can reference now what bones to attach the renderer to
	/// This allows us to modify self-modify the clothing's rig.
	/// </summary>
	private class TransformCatalog : Dictionary<string, Transform>
	{
		public TransformCatalog(Transform transform)
		{
			Catalog(transform);
		}

		private void Catalog(Transform transform)
		{
			if (ContainsKey(transform.name))
			{
				Remove(transform.name);
				Add(transform.name, transform);
			}
			else
			{
				Add(transform.name, transform);
			}

			// recursive call
			foreach (Transform child in transform)
				Catalog(child);
		}
	}
	
	/// <summary>
	/// Simple helper for a Dictionary lookup that returns the default value when the key is missing
	/// </summary>
	private class DictionaryExtensions
	{
		public static TValue Find<TKey, TValue>(Dictionary<TKey, TValue> source, TKey key)
		{
			TValue result; // out value
			source.TryGetValue(key, out result);
			return result;
		}
	}
}
