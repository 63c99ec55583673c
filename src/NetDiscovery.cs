/*
 * Keeps a list of servers found on the local network by running discovery implementation
 * components as children. Init, called in None, clears the list, starts the TNet implementation
 * and enters Running. Shutdown detaches and stops each implementation and enters ShuttingDown.
 * Update then waits until every implementation reports completion, returns to None and destroys
 * them on exit. Added and removed servers are forwarded to the list, and each change raises
 * OnServerListChanged.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Allows clients to query for games currently running on their local network
/// </summary>
public class NetDiscovery : Singleton<NetDiscovery>
{
	private enum State
	{
		None,
		Running,
		ShuttingDown
	}

	public NetManager.SimpleNotificationDelegate OnServerListChanged;

	public List<NetDiscoveryServer>	ServerList { get; private set; }
	
	private SimpleStateMachine<State>	m_stateMachine = new SimpleStateMachine<State>();
	private List<NetDiscoveryImpl>		m_impl = new List<NetDiscoveryImpl>();

	protected override void Awake()
	{
		base.Awake();

		m_stateMachine.StateEntered += OnStateEntered;
		m_stateMachine.StateExited += OnStateExited;
		m_stateMachine.StateUpdated += OnStateUpdated;

		ServerList = new List<NetDiscoveryServer>();
	}
	
	/// <summary>
	/// Returns true if discovery is already running, and false while a shutdown is still in
	/// progress.
	/// </summary>
	public bool Init()
	{
		switch(m_stateMachine.State)
		{
		case State.None:
		{
			ServerList.Clear();
			InitImplementation<NetDiscoveryImpl_TNet>();
			m_stateMachine.SetState(State.Running);
			return true;
		}
		
		case State.Running:
		{
			return true;
		}
		
		default:
		{
			return false;
		}			
		}		
	}
	
	public void Shutdown()
	{
		switch(m_stateMachine.State)
		{
		case State.None:
		case State.ShuttingDown:
			{
				break;
			}
			
		default:
			{
				foreach(NetDiscoveryImpl impl in m_impl)
				{					
					// Unsubscribing before Shutdown keeps servers reported during shutdown out of
					// the list.
					impl.ServerAdded -= OnServerAdded;
					impl.ServerRemoved -= OnServerRemoved;
					impl.Shutdown();
				}
				m_stateMachine.SetState(State.ShuttingDown);
				break;
			}
		}
	}
	
	private void InitImplementation<T>() where T : NetDiscoveryImpl
	{
		GameObject go = new GameObject(typeof(T).Name, typeof(T));
		NetDiscoveryImpl impl = go.GetComponent<T>();

		// An implementation whose Init fails is destroyed and never added, so Running can hold no
		// implementations; ShuttingDown then ends at once through the Count check.
		if(!impl.Init())
		{
			GameObject.Destroy(go);
			return;
		}

		m_impl.Add(impl);
		go.transform.parent = transform;

		impl.ServerAdded += OnServerAdded;
		impl.ServerRemoved += OnServerRemoved;
	}
	
	private void OnServerAdded(NetDiscoveryServer server)
	{
		ServerList.Add(server);
		
		if(OnServerListChanged != null)
		{
			OnServerListChanged();
		}
	}
	
	private void OnServerRemoved(NetDiscoveryServer server)
	{
		ServerList.Remove(server);
		
		if(OnServerListChanged != null)
		{
			OnServerListChanged();
		}
	}
	
	private void OnStateEntered(State state)
	{
		switch(state)
		{
		case State.None:			
		{
			break;
		}
		}
	}
	
	private void OnStateExited(State state, State nextState)
	{
		switch(state)
		{
			
		case State.ShuttingDown:
		{
			foreach(NetDiscoveryImpl impl in m_impl)
			{
				GameObject.Destroy(impl.gameObject);
			}
			m_impl.Clear();
			break;
		}
		}
	}
	
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch(state)
		{
			
		case State.None:
			{	
				break;
			}
			
		case State.ShuttingDown:
			{
				if (m_impl.Count == 0 || m_impl.TrueForAll(d => d.IsShutdownComplete))
				{
					m_stateMachine.SetState(State.None);
				}
				break;
			}
		}
	}
	
	private void Update()
	{
		m_stateMachine.UpdateState();
	}
}
