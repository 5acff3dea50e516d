/*
 * Moves a unit each frame, either to a fixed point or, in seek mode, to a free grid cell that
 * GridManager picks from an enemy and a distance. Callers start a move with MoveToFixedPos or
 * MoveToFrontLine and then poll state; OnFrameUpdate steps the unit only while MOVING, and stops
 * once it reaches REACH or a FAIL state. Seek mode finds an enemy within the alert radius again
 * every frame and re-picks the cell. It holds a want-go reservation in GridManager, which StopMove
 * or a change of cell releases. Freeze events from CombatFreezeController pause and resume
 * movement.
 */
using UnityEngine;

[AddComponentMenu("Object/MoveController")]
public class MoveController : XObjectBehaviour
{
	/// <summary>
	/// REACH and the FAIL states end movement because OnFrameUpdate acts only while MOVING; only
	/// seek mode sets the FAIL states.
	/// </summary>
	public enum STATE
	{
		IDLE,
		MOVING,
		REACH,
		
		FAIL_NO_ENEMY,
		FAIL_NO_GRID_TO_GO,
		FAIL_NO_PATH,
	}

	private enum MoveMode
	{
		SEEK_ENEMY,
		POSITION
	}
	
	private STATE m_state = STATE.IDLE;
	private MoveMode m_moveMode;
	private GameObject m_target;
	private int m_dist;
	private float m_view_dist;
	private Vector3 m_targetPos = Vector3.zero;
	private NavMeshPath m_navPath = new NavMeshPath();
	private NavMeshPath m_tempPath = new NavMeshPath();
	private EventController m_eventCtrl;
	private Transform m_cachedTransform;
	
	/// <summary>
	/// -1 means no cell is reserved.
	/// </summary>
	private int m_target_grid_id = -1;
	private Vector3 m_realTargetPos;
	/// <summary>
	/// Speed when move_speed is 100; see m_speed.
	/// </summary>
	private float m_baseSpeed = 6.0f;

	protected override void OnStart()
	{
		base.OnStart();
		
		PropController propCtrl = gameObject.GetPropController();
		BehaviorController behaviorCtrl = gameObject.GetBehaviorController();

		m_eventCtrl = gameObject.GetEventController();
		m_eventCtrl.SetEventListener("property_change.n_cp.move_speed", this, new CsCallbackFunc(SyncSpeed));
		m_eventCtrl.SetEventListener("property_change.e_cp.move_speed", this, new CsCallbackFunc(SyncSpeed));
		m_eventCtrl.SetEventListener("property_change.e_cp_p.move_speed", this, new CsCallbackFunc(SyncSpeed));
		// Cancels any move, releasing the reserved cell, when the no_move property turns on.
		m_eventCtrl.SetEventListener("property_change.no_move", this, (XEvent e) =>
		{
			if (behaviorCtrl.isNoMove)
			{
				StopMove();
			}
		});

		m_state = STATE.IDLE;
		m_target_grid_id = -1;
		m_targetPos = Vector3.zero;
		m_target = null;
		m_cachedTransform = transform;

		CombatFreezeController.instance.SetListener(this, (XEvent e) =>
		{
			// after summon hero, some hero cant move now
			if (CombatFreezeController.IsShouldBeFreeze(this.gameObject))
			{
				Pause();
			}
			else
			{
				Resume();
			}
		});
	}
	
	public override void Pause()
	{
		base.Pause();
	}
	
	public override void Resume()
	{
		base.Resume();
	}

	public void StopMove()
	{
		// Releases the reservation before the id is cleared, then records the current spot as the
		// unit's stand position.
		if (m_target_grid_id != -1)
		{
			GridManager.instance.ClearWantGo(gameObject, m_target_grid_id);
			m_target_grid_id = -1;
		}
		
		m_state = STATE.IDLE;
		m_targetPos = Vector3.zero;
		m_target = null;
		
		GridManager.instance.SetStandPos(gameObject);
	}
	
	public bool MoveToFixedPos(Vector3 pos)
	{
		m_moveMode = MoveMode.POSITION;
		return __Move(pos);
	}
	
	public bool MoveToFrontLine(GameObject go, int dist)
	{
		m_target = go;
		m_moveMode = MoveMode.SEEK_ENEMY;
		m_dist = dist;
		
		// 查找是否能走到目标前面至少m_dist个站位
		FindGridResult res = GridManager.instance.FindEmptyGridToGo(gameObject, m_target, m_dist);
		// On failure, target and mode are already overwritten, but state keeps its previous value.
		if (res.result != FIND_GRID_RESULT.FOUND)
			return false;
		
		int nextGrid = res.grid_id;
		if (!__MoveToGrid(nextGrid))
			return false;
		
		// The alert radius limits the per-frame enemy search in seek mode.
		m_view_dist = gameObject.GetBehaviorController().behaviorCfg.GetFloat("alert_radius");
		
		return true;
	}
	
	private bool __Move(Vector3 targetPos)
	{
		LateInit();
		m_targetPos = targetPos;
		m_realTargetPos = m_targetPos;
		
		m_state = STATE.MOVING;
		return true;
	}
	
	private bool __MoveToGrid(int grid_id)
	{
		// Changing cells drops the old reservation before the new one is set.
		if (m_target_grid_id != grid_id)
		{
			GridManager.instance.ClearWantGo(gameObject, m_target_grid_id);
		}
		m_target_grid_id = grid_id;
		
		Vector3 gridToPos = GridManager.instance.GetGridCenter(m_target_grid_id);
		if (!__Move(gridToPos))
			return false;
		
		// 设置目的地站位
		GridManager.instance.SetWantGo(gameObject, m_target_grid_id);

		return true;
	}
	
	public bool IsReachTarget()
	{
		return m_state == STATE.REACH;
	}
	
	public STATE state
	{
		get
		{
			return m_state;
		}
	}
	
	private bool IsNearTargetPos()
	{
		// A squared XZ distance below 0.01 means within 0.1 units, ignoring height.
		return GridManager.SqrDistanceXZ(m_realTargetPos, m_cachedTransform.position) < 0.01f;
	}

	public void FastMove(Vector2 pos)
	{
	}

	protected override void OnFrameUpdate()
	{
		if (m_state != STATE.MOVING)
		{
			return;
		}
		
		if (IsPaused())
		{
			return;
		}
		
		// Steps before checking, so arrival is detected on the same frame the step lands.
		__RefreshMove();
		
		switch (m_moveMode)
		{
		case MoveMode.SEEK_ENEMY:
		{
			m_target = GlobalManager.instance.currentBattleState.FindEnemy(this.gameObject, m_view_dist);
			if (null == m_target)
			{
				m_state = STATE.FAIL_NO_ENEMY;
				return;
			}
			
			FindGridResult res = GridManager.instance.FindEmptyGridToGo(gameObject, m_target, m_dist);
			if (res.result == FIND_GRID_RESULT.ALREADY_IN_POSITION)
			{
				m_state = STATE.REACH;
				return;
			}
			else if (res.result == FIND_GRID_RESULT.NO_SPACE)
			{
				m_state = STATE.FAIL_NO_GRID_TO_GO;
				return;
			}
			
			int nextGrid = res.grid_id;
			// Re-targets only when the chosen cell changes, so the reservation is not reset every
			// frame.
			if (m_target_grid_id != nextGrid)
			{
				if (!__MoveToGrid(nextGrid))
				{
					m_state = STATE.FAIL_NO_PATH;
					return;
				}
			}
			
			break;
		}
		case MoveMode.POSITION:
		{
			if (IsNearTargetPos())
			{
				m_state = STATE.REACH;
				return;
			}
			break;
		}
		}
	}
	
	private void __RefreshMove()
	{
		// The step is capped at speed times frame time; MoveTowards measures in 3D, so the
		// target's height also counts toward the distance.
		Vector3 curPos = Vector3.MoveTowards(m_cachedTransform.position, m_targetPos, Time.deltaTime * m_speed);
		curPos.y = GlobalManager.GetHeight(curPos.x, curPos.z);
		// Blending halfway toward ground height smooths vertical jumps over uneven terrain.
		curPos.y = Mathf.Lerp(m_cachedTransform.position.y, curPos.y, 0.5f);

		m_cachedTransform.position = curPos;
		if (m_targetPos != curPos)
		{
			Vector3 deltaForward = (m_targetPos - curPos);
			deltaForward.y = 0;
			Vector3 nextForward = deltaForward.normalized;
			if (nextForward != Vector3.zero)
			{
				// Slerp with t = deltaTime turns only part of the way each frame, so the heading
				// eases toward the direction of travel.
				m_cachedTransform.forward = Vector3.Slerp(m_cachedTransform.forward, nextForward, Time.deltaTime);
			}
		}
	}

	private float m_speed
	{
		get
		{
			// move_speed is a percentage of the base speed: 150 gives 1.5 × 6 = 9 units per
			// second, and 100 is passed as GetFloat's default.
			return (this.gameObject.GetCombatController().GetCombatProps().GetFloat("move_speed", 100.0f)/100f * m_baseSpeed);
		}
	}

	private void LateInit()
	{
	}

	private void SyncSpeed(XEvent e)
	{
	}

	void OnDrawGizmos()
	{
		if (m_state != STATE.MOVING || null == m_target)
			return;
		
		// Black marks moves toward the main player's hero; red marks any other target.
		if (m_target.IsMainPlayerHero())
		{
			Gizmos.color = Color.black;
			Gizmos.DrawSphere(m_realTargetPos, 0.1f);
		}
		else
		{
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(m_realTargetPos, 0.1f);
		}
	}

	/// <summary>
	/// Queries GridManager without changing this controller's state or target.
	/// </summary>
	public FIND_GRID_RESULT CanMoveForward(GameObject target, int dist)
	{
		LateInit();
		return GridManager.instance.FindEmptyGridToGo(gameObject, target, dist).result;
	}
}
