using UnityEngine;

/// <summary>
/// Shows a model on the UI: the model stands on preview stage rttNo ("ModelPreview_&lt;rttNo&gt;",
/// away from the scene), whose picture is the render texture "rtt/model_preview_&lt;rttNo&gt;" on
/// this object's texture.
/// </summary>
public class XModelPreviewer : MonoBehaviour
{
	public int rttNo;
	public string prefixAnimName = "";
	GameObject m_model;

	/// <summary>
	/// Puts the model at resPath (its view, or an empty object named after it when there is none)
	/// on the stage in place of the last one, at the scale, playing prefixAnimName (else "idle").
	/// </summary>
	public void PreviewModel(string resPath, float scale)
	{
		GameObject stage = GameObject.Find("ModelPreview_" + rttNo);
		if (stage == null)
		{
			stage = new GameObject("ModelPreview_" + rttNo);
			stage.transform.position = new Vector3(0, -1000 * (rttNo + 1), 0);
		}
		foreach (Transform old in stage.transform)
			Destroy(old.gameObject);
		GameObject res = Resources.Load(resPath) as GameObject;
		if (res != null)
		{
			m_model = NGUITools.AddChild(stage, res);
		}
		else
		{
			m_model = new GameObject();
			m_model.transform.SetParent(stage.transform, false);
		}
		m_model.name = System.IO.Path.GetFileName(resPath);
		m_model.transform.localScale = Vector3.one * scale;
		Animation anim = m_model.GetComponent<Animation>();
		if (anim != null)
			anim.Play(string.IsNullOrEmpty(prefixAnimName) ? "idle" : prefixAnimName);
		UITexture texture = GetComponent<UITexture>();
		if (texture != null)
			texture.mainTexture = Resources.Load<Texture>("rtt/model_preview_" + rttNo);
	}

	void OnDestroy()
	{
		if (m_model != null)
			Destroy(m_model);
	}
}
