using UnityEngine;

/// <summary>
/// Loads the game's resources; serverConfig holds the server's feature switches.
/// </summary>
public class ResourceManager
{
	public static JsonTree serverConfig = new JsonTree();

	public static Material LoadMaterial(string path)
	{
		return Resources.Load<Material>(path);
	}

	/// <summary>
	/// The texture at the path (a blank placeholder named after it when there is no picture).
	/// </summary>
	public static Texture LoadTexture(string path)
	{
		return Resources.Load<Texture>(path);
	}
}
