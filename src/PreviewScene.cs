/*
 * Unity behaviour that shows a character for preview. On start, and on each button press, it loads
 * a model prefab and an entity prefab. It copies the main weapon models from the entity's
 * equipment setup onto matching nodes of the model, then destroys the entity. Immediate-mode GUI
 * buttons switch between the two characters and turn the shown one while held.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreviewScene : MonoBehaviour
{
	private GameObject _player;
	public string _heroAssetPath0 = "Assets/Characters/MainCharacter/Assassin/Models/Assassin_normal.prefab";
	public string _heroAIAssetPath0 = "Assets/Characters/MainCharacter/Assassin/Entities/agent_Assassin_normal.prefab";

	void Start ()
	{
		SpawnPlayer("Assassin");
	}

	void SpawnPlayer(string name)
	{
		string modelPath = string.Empty;
		string entityAgentPath = string.Empty;
		// Only "Assassin" and "Warrior" are handled; any other name returns before the current
		// model is destroyed, so it stays on screen. The Warrior paths replace every "Assassin"
		// occurrence in the Assassin paths.
		if(name == "Assassin")
		{
			modelPath = _heroAssetPath0;
			entityAgentPath = _heroAIAssetPath0;
		}
		else if(name == "Warrior")
		{
			modelPath = _heroAssetPath0.Replace("Assassin", "Warrior");
			entityAgentPath = _heroAIAssetPath0.Replace("Assassin", "Warrior");
		}
		else
		{
			return;
		}

		// The previous model is destroyed only after a valid name has chosen the paths, so at most
		// one preview model exists.
		if (_player != null)
		{
			Destroy(_player);
			_player = null;
		}

		GameObject go = EWDataManager.Instance.LoadData(modelPath) as GameObject;
		_player = Instantiate(go) as GameObject;
		_player.transform.position = Vector3.zero;
		// Expects an Animator on the model's root and starts its idle state by its full-path hash.
		_player.GetComponent<Animator>().Play(Animator.StringToHash("Base.idle_loop"));

		GameObject playerAgentPrefab = EWDataManager.Instance.LoadData(entityAgentPath) as GameObject;
		// The entity is instantiated only to read its equipment setup; the instance is destroyed
		// at the end of this method.
		GameObject playerAgent = Instantiate(playerAgentPrefab) as GameObject;
		playerAgentPrefab = null;
		EquipmentsAgent equipmentsAgent = playerAgent.GetComponent<EquipmentsAgent>();
		EWWeapon[] weaponArray = equipmentsAgent._equipmentsAgent.GetComponentsInChildren<EWWeapon>();
		Transform[] objTransforms = _player.GetComponentsInChildren<Transform>();
		foreach (EWWeapon weapon in weaponArray)
		{
			// Only main-type weapons are read, and within them only weapon-type slots get a model.
			if (weapon._weaponType == EWEquipmentsBase.EW_W_TYPE.W_MAINTYPE)
			{
				foreach (EWEquipmentsBase.EquipmentSlot equipmentSlot in weapon._equipmentSlots)
				{
					if (equipmentSlot._equipmentType == EWEquipmentsBase.EW_S_TYPE.S_WEAPON)
					{
						// The slot is mapped to a node name, and the first transform in the model
						// with that name receives the equipment; the break keeps it to one copy
						// per slot.
						string slotName = EWEquipmentsBase.GetNodeByEquipSlot(equipmentSlot._equipSlot);
						foreach (Transform t in objTransforms)
						{
							if (t.name == slotName)
							{
								GameObject equipmentPrefab = EWDataManager.Instance.LoadData(equipmentSlot._modelPath) as GameObject;
								GameObject equipment = Instantiate(equipmentPrefab) as GameObject;
								equipmentPrefab = null;
								// Assigning the parent keeps the world pose, so the local
								// position, rotation and scale are reset to sit the equipment
								// exactly on the node.
								equipment.transform.parent = t;
								equipment.transform.localPosition = Vector3.zero;
								equipment.transform.localRotation = Quaternion.identity;
								equipment.transform.localScale = Vector3.one;
								break;
							}
						}
					}
				}
			}
		}
		//Destroy playeragent
		Destroy(playerAgent);
		playerAgent = null;
	}

	void OnGUI()
	{
		// Each click rebuilds the character from scratch, even when that character is already
		// shown.
		if (GUILayout.Button("Assassin"))
		{
			SpawnPlayer("Assassin");
		}
		else if (GUILayout.Button("Warrior"))
		{
			SpawnPlayer("Warrior");
		}

		if (_player != null)
		{
			// RepeatButton returns true on each GUI pass while held, turning one degree per pass.
			// The rotation is rebuilt from Y alone, so any X or Z tilt is dropped. Both buttons
			// are 100 by 50 pixels, pinned to the bottom-left of the screen.
			if (GUI.RepeatButton(new Rect(0, Screen.height - 50, 100, 50), "Turn Left"))
			{
				_player.transform.localRotation = Quaternion.Euler(0, _player.transform.localRotation.eulerAngles.y - 1, 0);
			}
			else if (GUI.RepeatButton(new Rect(100, Screen.height - 50, 100, 50), "Turn Right"))
			{
				_player.transform.localRotation = Quaternion.Euler(0, _player.transform.localRotation.eulerAngles.y + 1, 0);
			}
		}
	}
}
