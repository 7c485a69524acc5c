/*
 * Resolves the ObstacleController type by name and attaches it. The object is deactivated while
 * the component is added, so the controller's Awake and OnEnable wait until reactivation, after
 * reflection has set its _data field to this component.
 */
using UnityEngine;
using System.Reflection;

public class ObstacleData : MonoBehaviour {

	public GameObject	_staticObj;
	public GameObject	_animationObj;

	public Animation	_brokenAnim;

	public NavMeshAgent _navMeshAgent;

	public GameObject	_pedestal;

	void Awake() {
		var type = System.Type.GetType( "ObstacleController" );
		if( type != null ) {
			gameObject.SetActive( false );
			var component = gameObject.AddComponent( "ObstacleController" );
			var field = type.GetField("_data");
			field.SetValue( component, this );
			gameObject.SetActive( true );
		}
	}
}
