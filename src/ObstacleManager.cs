/*
 * Keeps a scene-wide list of registered ObstacleController instances and merges the NavMesh
 * walkable masks of the broken ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleManager : MonoBehaviour {

	List<ObstacleController> _obstacleList = new List<ObstacleController>();

	static ObstacleManager _instance = null;
	public static ObstacleManager Instance {
		get {
			return _instance;
		}
	}

	void Awake() {
		_instance = this;
	}

	public void Register( ObstacleController oc ) {
		_obstacleList.Add(oc);
	}

	/// <summary>
	/// Example: broken obstacles with masks 1 and 4 give 5; with none broken the result is 0.
	/// </summary>
	public int GetWalkableMask() {
		int walkableMask = 0;
		foreach( var obstacle in _obstacleList ) {
			if( obstacle.State == ObstacleController.States.Broken ) {
				walkableMask |= obstacle._data._navMeshAgent.walkableMask;
			}
		}
		return walkableMask;
	}

	// Use this for initialization
	void Start () {
		// Logs the mask once at start, before obstacles registered later are counted.
		Debug.Log( GetWalkableMask().ToString( ) );
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
