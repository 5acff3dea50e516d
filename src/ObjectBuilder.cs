using UnityEngine;

/// <summary>
/// Builds the game's objects: players' actors, the units of a battle (from their "object" config
/// row) and fx.
/// </summary>
public class ObjectBuilder
{
	public delegate void XOBJECT_CREATE_CB(GameObject go);

	const float unitRadius = GridManager.cellSize / 2;

	static ObjectBuilder s_instance = new ObjectBuilder();

	public static ObjectBuilder instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// A player's actor holding prop: no model, no fighting. This client loads no scenes, so
	/// every actor lives until it is destroyed, whatever its life.
	/// </summary>
	public static GameObject CreateEmptyActor(ACTOR_LIFE life, JsonTree prop)
	{
		GameObject go = new GameObject("actor " + prop.GetString("name"));
		go.GetPropController().props = prop;
		return go;
	}

	/// <summary>
	/// A unit from prop ("id" names its "object" config row, which its props fall back to), at
	/// pos, with full hp and its own stat trees, and all the components a unit fights with. Null
	/// for an unknown id.
	/// </summary>
	public GameObject CreateXObject(JsonTree prop, Vector3 pos, Quaternion orientation)
	{
		string id = prop.GetString("id");
		JsonTree config = ConfigManager.GetConfig("object", id);
		if (config == null)
		{
			Debug.LogError("no object config " + id);
			return null;
		}
		if (prop.GetString("uid") == null) prop.SetString("uid", LocalUIDGenerator.NextUID());
		GameObject go = new GameObject(id + "#" + prop.GetString("uid"));
		go.tag = "XObject";
		go.layer = LayerMask.NameToLayer("XObject");
		go.transform.position = pos;
		go.transform.rotation = orientation;
		go.AddComponent<SphereCollider>().radius = unitRadius;
		GameObject model = new GameObject("model");
		model.transform.parent = go.transform;
		model.AddComponent<SkinnedMeshRenderer>().material = ResourceManager.LoadMaterial(config.GetString("res_path"));

		PropController props = go.GetPropController();
		props.props = prop;
		props.SetPrototype(config);
		go.GetEventController();
		go.GetAnimationController();
		go.GetAvatarController();
		CombatController combat = go.GetCombatController();
		combat.GetEcp();
		combat.GetEcpPercent();
		if (!prop.ContainsKey("hp")) prop.SetInt("hp", combat.GetMaxHP());
		go.GetEffectController().m_waitInterval = 0.1f;
		go.GetMoveController();
		go.GetBehaviorController();
		return go;
	}

	/// <summary>
	/// Calls cb with the unit once it is ready (the next frame, when its components have
	/// started), or at once with null when it cannot be built.
	/// </summary>
	public void CreateXObjectAndCallback(GameObject master, JsonTree prop, Vector3 pos, Quaternion orientation, XOBJECT_CREATE_CB cb)
	{
		GameObject go = CreateXObject(prop, pos, orientation);
		if (go == null) cb(null);
		else go.GetBehaviorController().NextFrame(e => cb(go));
	}

	public void DestroyXObject(GameObject go)
	{
		Object.Destroy(go);
	}

	public static GameObject CreateFxEffect(JsonTree fxProp)
	{
		GameObject go = new GameObject("fx " + fxProp.GetString("fx_id"));
		go.AddComponent<FxEffect>().Init(fxProp);
		return go;
	}

	public static void DestroyFxEffect(FxEffect fx)
	{
		if (fx != null) Object.Destroy(fx.gameObject);
	}
}
