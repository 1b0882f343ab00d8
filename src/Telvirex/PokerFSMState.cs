/*
 * Defines an abstract state, with an ID, a name and enter, update and leave hooks, and a machine
 * that keeps states by ID. States are registered with AddState, one of them optionally marked as
 * the start state. Update enters the current state lazily the first time and then ticks it.
 * ChangeState leaves the current state, passing it the next one, and enters the next state,
 * passing it the previous one.
 */
using UnityEngine;

namespace Telvirex
{
	/// <summary>
	/// 状态基类
	/// </summary>
	public abstract class FriendPokerFSMState
	{
		private uint id;
		private string name;
		public abstract void Update(float deltaTime, float unscaleTime);
		public abstract void OnEnter(FriendPokerFSMState pre = null);
		public abstract void OnLeave(FriendPokerFSMState next = null);

		protected FriendPokerFSMState(uint id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public uint ID
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}
	}

	public class FriendPokerFSMStateMachine
	{
		#region state

		public static void DummyCalculation()
		{
			int first = 1;
			int second = 2;
			first += second;
		}
		
		public static void DummyLog()
		{
			Debug.Log(string.Empty);	
		}

		/// <summary>
		/// Records that the current state's OnEnter has run. ChangeState sets it so the following
		/// Update does not enter the state a second time.
		/// </summary>
		private bool IsInit;
		public FriendPokerFSMState CurState;
		private FriendPokerFSMState PreState;
		private System.Collections.Generic.Dictionary<uint, FriendPokerFSMState> StateMap = new System.Collections.Generic.Dictionary<uint, FriendPokerFSMState>();

		public FriendPokerFSMStateMachine()
		{
		}

		/// <summary>
		/// A duplicate ID is logged and rejected, and the first state stays registered. With
		/// isStart the state becomes current without OnEnter, which the first Update calls.
		/// </summary>
		public bool AddState(FriendPokerFSMState state, bool isStart = false)
		{
			if (StateMap.ContainsKey(state.ID))
			{
				Logger.Error("FSMStateMachine:AddState Already have state id=" + state.ID);
				return false;
			}
			StateMap.Add(state.ID, state);
			if (isStart)
			{
				CurState = state;
			}
			return true;
		}

		/// <summary>
		/// Returns null for an unknown ID, because TryGetValue leaves the out value at its default.
		/// </summary>
		public FriendPokerFSMState GetStateByID(uint id)
		{
			FriendPokerFSMState state;
			StateMap.TryGetValue(id, out state);
			return state;
		}

		/// <summary>
		/// CurState must be set before the first call, which runs its OnEnter with no previous
		/// state, unless ChangeState has already entered one.
		/// </summary>
		public void Update(float delta, float unscale)
		{
			if (!IsInit)
			{
				IsInit = true;
				CurState.OnEnter();
			}
			CurState.Update(delta, unscale);
		}

		/// <summary>
		/// Leaves the current state with no successor and clears both references. Does nothing when
		/// no state is current.
		/// </summary>
		public void Release()
		{
			if (CurState != null)
			{
				CurState.OnLeave();
				CurState = null;
				PreState = null;
			}
		}

		/// <summary>
		/// 改变状态切换的状态，外部加限制。不要重复切换
		/// </summary>
		public bool ChangeState(uint id)
		{
			// Switching to the state that is already current is refused, so its OnLeave and
			// OnEnter never run back to back.
			if(CurState != null && CurState.ID == id)
			{
				Logger.Error("FSMStateMachine:ChangeState error. the state is same CurState=" + id);
				return false;
			}

			FriendPokerFSMState NextState = GetStateByID(id);
			if (NextState == null)
			{
				Logger.Error("FSMStateMachine:ChangeState error. next state is null =" + id);
				return false;
			}

			// With no current state, PreState keeps its last value, which is null after
			// construction or Release, and that is what OnEnter receives.
			if(CurState != null)
			{
				PreState = CurState;
				
				Logger.Warning("FSMState change " + CurState.Name + " --> " + NextState.Name);
				
				PreState.OnLeave(NextState);
			}

			CurState = NextState;
			IsInit = true;
			CurState.OnEnter(PreState);

			return true;
		}
		#endregion
	}
}
