using UnityEngine;

/// <summary>
/// Asset of one skinned part of an avatar: where its prefab and mesh are, the bones it binds to
/// and its texture. AvatarController.CombineSkinnedObject merges several into one mesh.
/// </summary>
public class SkinnedObjectData : ScriptableObject
{
	[System.Serializable]
	public class SkinnedMeshData
	{
		public string _prefabAssetPath = string.Empty;
		public string _meshAssetPath = string.Empty;
		/// <summary>
		/// Names of the skeleton's bones, in the order of the mesh's bone weights.
		/// </summary>
		public string[] _boneNameList = new string[0];
	}

	public SkinnedMeshData _skinnedMeshData = new SkinnedMeshData();
	public Texture2D _texture;
}
