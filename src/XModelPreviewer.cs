using UnityEngine;

/// <summary>
/// Shows a model in the UI, drawn into render texture rttNo (no rendering here: it keeps the
/// model it shows).
/// </summary>
public class XModelPreviewer : MonoBehaviour
{
	public int rttNo;
	public string modelPath;
	public float modelScale = 1;

	public void PreviewModel(string resPath, float scale)
	{
		modelPath = resPath;
		modelScale = scale;
	}
}
