/*
 * Sets up a falling, breakable obstacle that persists across scenes and registers itself with
 * ObstacleManager on Awake. Start puts it in Falling, and only Stay lets a trigger break it.
 * Breaking swaps the static model for the animated one and changes the local player's walk layer
 * mask.
 */
using UnityEngine;

public class ObstacleController : MonoBehaviour
{
    public enum States
    {
        Falling,
        Stay,
        Broken,
    }

    /// <summary>
    /// Only the first instance to run Awake is stored here; later instances leave it unchanged.
    /// </summary>
    private static ObstacleController _currentObstacle = null;
    public ObstacleData _data;

    private States _state = States.Stay;
    private NavMeshObstacle _navMeshObstacle;
    private NavMeshAgent _navMeshAgent;

    public States State
    {
        get
        {
            return _state;
        }
    }

    void Awake()
    {
        if (_currentObstacle == null)
        {
            _currentObstacle = this;
        }

        gameObject.layer = 13;

        DontDestroyOnLoad(this.gameObject);
        _navMeshObstacle = GetComponent<NavMeshObstacle>();
        _navMeshObstacle.enabled = false;
        _navMeshAgent = GetComponent<NavMeshAgent>();
        _navMeshAgent.enabled = false;
        if (_data._pedestal != null)
        {
            _data._pedestal.SetActive(false);
        }
        ObstacleManager.Instance.Register(this);
        
    }

	// Use this for initialization
	void Start ()
	{
        StartFall();
	}

	
    void OnTriggerEnter(Collider other)
    {
        // Triggers are ignored while Falling or Broken, so Stay() must be called before a trigger
        // can break the obstacle.
        if (State == States.Stay)
        {
            Break();
			ActionController player = ActionControllerManager.Instance.GetSelfPlayer();
			// The mask ORs in bit 0, so layer 0 stays walkable along with whatever ObstacleManager
			// reports.
			player.ACSetWalkLayer(ObstacleManager.Instance.GetWalkableMask() | 1);
        }
    }

    void OnTriggerExit(Collider other)
    {
    }

    void OnTriggerStay(Collider other)
    {
    }

    public void StartFall()
    {
        _data._staticObj.SetActive(true);
        _data._animationObj.SetActive(false);
        _state = States.Falling;
    }

    public void Stay()
    {
        _data._staticObj.SetActive(true);
        _data._animationObj.SetActive(false);
        _state = States.Stay;
    }

    public void Break()
    {
        _data._staticObj.SetActive(false);
        _data._animationObj.SetActive(true);
        _data._brokenAnim.Play();
        _state = States.Broken;
    }
}
