/// <summary>
/// The features that open with the player's level: a "feature" config row per feature id with its
/// "open_level". A feature without a row is open.
/// </summary>
public class FeatureController : XActorBehaviour
{
	public bool IsFeatureOpen(string featureID)
	{
		JsonTree cfg = ConfigManager.GetConfig("feature", featureID);
		return cfg == null || gameObject.GetPropController().GetInt("level") >= cfg.GetInt("open_level");
	}

	/// <summary>
	/// The message that tells at which level the feature opens.
	/// </summary>
	public string GetFeatureOpenStr(string featureID)
	{
		JsonTree cfg = ConfigManager.GetConfig("feature", featureID);
		return string.Format(Localization.Get("s_feature_open_level"), cfg != null ? cfg.GetInt("open_level") : 0);
	}
}
