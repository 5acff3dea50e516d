// Stand-in for TMPro.TextMeshProFont (TextMesh Pro, pre-1.0): a font asset; the game only keeps a list of them.
namespace TMPro
{
	public class TextMeshProFont : UnityEngine.ScriptableObject
	{
	}
}
