/*
 * Keeps the player's cooldown-restored properties in step with the server. After OnStart,
 * CheckSync runs every 2 seconds and sends one property_cd/sync request when a cooldown entry is
 * due or the first sync has not yet completed. m_state lets only one request be in flight at a
 * time. The reply updates the server clock and fires property_cd.refresh; GetRemainingSeconds
 * reads the same entries for display.
 */
using System;
using UnityEngine;
using JsonObject = System.Object;

public class PropertyCDController : XActorBehaviour
{

	private enum STATE
	{
		IDLE,
		SYNCING,
	};

	private STATE m_state;
	private float SYNC_INTERVAL = 30;	//超过这个时间，仍然收不到服务器的返回消息则认为发送失败
	private float m_lastSyncTime;
	private bool m_init;

	protected override void OnStart()
	{
		m_init = false;
		base.OnStart();
		InvokeRepeating("CheckSync", 0, 2);	//每隔2秒钟检查一次
	}

	//NOTE: 用于UI表现。warning:服务器时间必须先设置
	public int GetRemainingSeconds(string property)
	{
		var PropControl = gameObject.GetPropController();
		
		//ps:请情况尽量使用懒加载
		JsonTree properties = PropControl.GetSubJsonTree("property_cd");
		if (properties == null)
			return 0;
		JsonTree prop = properties.GetSubJsonTree(property);
		if (prop == null)
			return 0;

		// The cooldown ends cd seconds after restore_time: with cd 300 and 200 seconds already
		// past restore_time, 100 is returned. The result is 0 once that moment has passed or the
		// tracked property already equals max_value.
		DateTime restoreEndDatetime = prop.GetTime("restore_time").AddSeconds(prop.GetInt("cd"));

        //验证是否处于某状态 CD中

		if (restoreEndDatetime < TimeMgr.instance.serverUTCTime
			|| PropControl.GetInt(prop.GetString("property")) == prop.GetInt("max_value"))
			return 0;

		return Mathf.RoundToInt((float)(restoreEndDatetime - TimeMgr.instance.serverUTCTime).TotalSeconds);
	}

	//检查是否需要去服务器同步
	private void CheckSync()
	{
		if (GlobalManager.instance.currentState.name == "Login")
			return;

		var PropControl = gameObject.GetPropController();

		JsonTree properties = PropControl.GetSubJsonTree("property_cd");
		if (properties == null)
			return;

		bool needSync = false;
		float now = Time.realtimeSinceStartup;
		string DEBUG_desc = string.Empty;

		if (m_state == STATE.SYNCING)
		{
			//检查是否发送成功
			if (now - m_lastSyncTime > SYNC_INTERVAL)
			{
				// A request still unanswered after SYNC_INTERVAL is given up, so a new one can be
				// sent in this same check.
				m_state = STATE.IDLE;
			}
			else
			{
				return;
			}
		}

		foreach (var kvp in properties)
		{
			JsonTree prop = kvp.Value as JsonTree;
			// An entry flagged full_state needs a sync as soon as its property falls below
			// max_value; any other entry needs one once restore_time plus cd is behind the server
			// clock. The first due entry ends the scan.
			if (prop.GetBool("full_state"))
			{
				if (PropControl.GetInt(prop.GetString("property")) < prop.GetInt("max_value"))
				{
					needSync = true;
					DEBUG_desc = prop.GetString("property");
					break;
				}
			}
			else
			{
				DateTime restoreEndDatetime = prop.GetTime("restore_time").AddSeconds(prop.GetInt("cd"));
				if (TimeMgr.instance.serverUTCTime > restoreEndDatetime)
				{
					needSync = true;
					DEBUG_desc = prop.GetString("property") + " timing";
					break;
				}
			}
		}

		//LOG:first sync or Sync
		if (needSync || !m_init)
		{
			//第一次或者是超时的强制同步 仍然是同步的数据为空
			if (m_lastSyncTime != 0)
			{
				// Syncs less than 5 seconds apart are logged as errors, naming the property that
				// triggered them.
				float dt = now - m_lastSyncTime;
				if( dt < 5 )
				{
				    Debug.LogError("sync <5 " + DEBUG_desc);
				}
			}
			m_lastSyncTime = now;

			m_state = STATE.SYNCING;

			GlobalManager.requestMgr.Request(
				"property_cd/sync", new JsonTree(),
				delegate(string url, JsonTree req, string error, JsonTree res)
				{
					m_state = STATE.IDLE;
					m_init = true;

					// server_time is optional; DateTime.MaxValue marks that it is absent, so the
					// clock is synced only when the reply includes it.
					DateTime proto_t = res.GetTime("server_time", DateTime.MaxValue);
					if (proto_t != DateTime.MaxValue)
					{
						TimeMgr.instance.SyncServerTime(proto_t);
					}

					//有时候这里回来的时候 gameObject为null
					if (gameObject == null)
						return;

					gameObject.GetEventController().FireEvent("property_cd.refresh", JsonTree.Empty);
				},false,false
			);
		}
	}
}
